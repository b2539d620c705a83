/*
 * Holds the editor's project: an export directory, a list of scenes and 32 collision groups,
 * stored in Project.xml in the working directory. Load and Save convert between this state and
 * that XML. Scenes are read and written through Scene.Load and Scene.Save on their own elements.
 * Edits made through the setters, Clear and NewScene set Changed, and subscribers to ChangedEvent
 * are told only when the flag flips. A successful Load or Save resets it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;

namespace PinballEditor
{
    public class Project
    {
        private const string FILENAME = "Project.xml";
        
        private bool m_changed = false;
        private string m_game_export_dir = "default";
    
        private ProjectChangedEvent m_changed_event;
        public event ProjectChangedEvent ChangedEvent {
            // The add and remove accessors are synchronized, so subscribers can be added or
            // removed from different threads without losing a handler.
            [MethodImpl (MethodImplOptions.Synchronized)]
            add { m_changed_event += value; }
            [MethodImpl (MethodImplOptions.Synchronized)]
            remove { m_changed_event -= value; }
        }
        ///
        /// Whether the current project has been changed somehow.
        ///
        [Browsable (false)]
        public bool Changed {
            get { return m_changed; }
            // The event is raised only when the flag actually flips, so repeated edits notify once
            // until Changed is reset.
            set { if (m_changed != value) { m_changed = value; if (m_changed_event != null) m_changed_event (m_changed); } }
        }
        
        ///
        /// The export directory where the games should be saved.
        ///
        [Description ("The games export directory.")]
        public string GameExportDir {
            get { return m_game_export_dir; }
            // Marks the project changed even when the new value equals the old one.
            set { m_game_export_dir = value; Changed = true; }
        }
    
        public ArrayList scenes = new ArrayList ();
        
        // There are 32 collision groups (one for each bit).
        public CollisionGroup[] col_groups = new CollisionGroup[32];

		public Project ()
		{
            // Initialize the collision groups.
            for (int i = 0; i < col_groups.Length; i++) {
                // Each group's id is its array index, so it matches its bit position; names start
                // at 1, so group 0 is named "Collision group #1".
                col_groups[i] = new CollisionGroup (this, i);
                col_groups[i].name = "Collision group #" + (i + 1);
            }
		}
        
        ///
        /// Clear the whole project.
        ///
        public void Clear ()
        {
            // Only the scene list is emptied; the export directory and the collision groups keep
            // their values.
            Changed = true;
            scenes.Clear ();
        }
        
        ///
        /// Load the project.
        ///
        public void Load ()
        {
            Clear ();
            
            // This return is outside the try, so the finally does not run: a missing file leaves
            // the project unchanged here, as a loaded one is.
            if (!File.Exists (FILENAME)) {
            
                Console.WriteLine ("The project file is not found!");
                Changed = false;
                return ;
                
            }
            
            try
            {
                XmlDocument doc = new XmlDocument ();
                doc.Load (FILENAME);
                
                XmlElement p = doc.DocumentElement;
                
                XmlElement attrs = p["attributes"];
                if (attrs != null) {
                    m_game_export_dir = Util.GetAttr (attrs, "export_dir", m_game_export_dir);
                }
                
                XmlNode n = p["scenes"];
                if (n != null) {
                    foreach (XmlElement scene_n in n.SelectNodes ("scene")) {
                    
                        // NewScene gives a unique name, adds the scene to the list and marks the
                        // project changed before the element's data is read into it.
                        Scene scene = NewScene ();
                        scene.Load (scene_n);
                        
                    }
                }
                
                XmlNode cg_n = p["collision_groups"];
                if (cg_n != null) {
                    foreach (XmlElement cg in cg_n.SelectNodes ("collision_group")) {
                        int id = Util.GetIntAttr (cg, "id");
                        // Ids outside 0..31 are skipped, and groups that have no element keep
                        // their current name and mask.
                        if (id < 0 || id >= col_groups.Length)
                            continue;
                        CollisionGroup col_group = col_groups[id];
                        col_group.name = Util.GetAttr (cg, "name");
                        col_group.collides_with = Util.GetUIntAttr (cg, "mask");
                    }
                }
            }
            catch (Exception ex)
            {
                // Removes the scenes loaded so far, but an export directory or collision groups
                // already read before the error are kept.
                Clear ();
                Console.WriteLine ("Error loading the project:\n" + ex);
            }
            finally {
                // Resets the Changed flag set by Clear and NewScene, so a freshly loaded project
                // counts as unchanged.
                Changed = false;
            }
        }
        
        ///
        /// Save the project. Returns false if the operation fails.
        ///
        public bool Save ()
        {
            try {
                XmlDocument doc = new XmlDocument ();
                
                XmlElement p = doc.CreateElement ("project");
                // The declaration is appended before the root element so that it heads the file.
                doc.AppendChild (doc.CreateXmlDeclaration ("1.0", null, null));
                doc.AppendChild (p);
                
                XmlElement attrs = doc.CreateElement ("attributes");
                p.AppendChild (attrs);
                attrs.SetAttribute ("export_dir", m_game_export_dir);
                
                XmlElement n = doc.CreateElement ("scenes");
                p.AppendChild (n);
                
                foreach (Scene scene in scenes) {
                    XmlElement scene_n = doc.CreateElement ("scene");
                    n.AppendChild (scene_n);
                    scene.Save (scene_n);
                }
                
                XmlElement cgs_n = doc.CreateElement ("collision_groups");
                p.AppendChild (cgs_n);
                
                foreach (CollisionGroup col_group in col_groups) {
                    XmlElement cg_n = doc.CreateElement ("collision_group");
                    cgs_n.AppendChild (cg_n);
                    cg_n.SetAttribute ("id", "" + col_group.id);
                    // Concatenating with "" writes a null name as an empty attribute.
                    cg_n.SetAttribute ("name", "" + col_group.name);
                    cg_n.SetAttribute ("mask", "" + col_group.collides_with);
                }
                
                doc.Save (FILENAME);
                // Changed is cleared only after the file is written; on failure the flag stays as
                // it was and false is returned.
                Changed = false;
                return true;
            }
            catch (Exception ex) {
                Console.WriteLine ("Error saving the project:\n" + ex);
                return false;
            }
        }
        
        ///
        /// Create a new scene.
        ///
        public Scene NewScene ()
        {
            string name;
            int n = 0;
            
            // Picks the lowest free number starting at 1. For example, with Scene1 and Scene3
            // present, the loop rejects Scene1 and then takes Scene2.
            do {
                n++;
                name = "Scene" + n;
            }
            while (GetScene (name) != null);
            
            Scene scene = new Scene ();
            scene.owner = this;
            scene.name = name;
            Changed = true;
            
            scenes.Add (scene);
            return scene;
        }
        
        ///
        /// Retuns the scene object with the given name.
        ///
        public Scene GetScene (string name)
        {
            // Returns the first scene whose name matches exactly, with case counted, or null if
            // none does; NewScene relies on the null to find a free name.
            foreach (Scene scene in scenes)
                if (name == scene.name)
                    return scene;
            return null;
        }
    }
}
