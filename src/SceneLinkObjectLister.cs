/*
 * Supplies a property-grid drop-down for a SceneLink, listing an empty entry followed by the names
 * of the owning scene's movable-wall objects.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;

namespace PinballEditor
{
    public class SceneLinkObjectLister : TypeConverter
    {

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }


        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            ArrayList data = new ArrayList();
            // The empty string is always the first choice, ahead of any wall names.
            data.Add("");

            SceneLink currentObject = context.Instance as SceneLink;
            // If the edited instance is not a SceneLink, the list holds only the empty entry.
            if(currentObject != null) {
                foreach (SceneObject so in currentObject.owner.objects)
                {
                    if (so.Type != SceneObjectType.MovableWall) continue;
                    data.Add(so.name);
                }
            }
        
            return new StandardValuesCollection(data);
        }


    }


}
