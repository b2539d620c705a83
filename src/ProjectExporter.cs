/*
 * Writes a Project to a binary file, little-endian as BinaryWriter writes it. Export builds the
 * exporter, which opens the file, then runs ExportProject. ExportProject writes, in this order, a
 * version number, the PNG images, WAV sounds and font text files found in the relative Images,
 * Sounds and Fonts folders, each collision group's collides_with value, and then every scene with
 * its objects and links. The reader must follow the same order, since no section carries a size or
 * tag. Counts and string lengths are written as UInt16, and a cast keeps only the low 16 bits of a
 * larger count.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;

namespace PinballEditor
{
	public class ProjectExporter : IDisposable
	{
		private const int VERSION = 7;

		private Project m_project;
		private BinaryWriter m_out;

		/// <summary>
		/// Any exception, including one from opening the file, is caught and printed, and the
		/// method returns false. A partly written file can remain.
		/// </summary>
		public static bool Export( Project project, string dest_file )
		{
			try
			{
				using( var e = new ProjectExporter( project, dest_file ) )
				{
					e.ExportProject();
				}
				return true;
			}
			catch( Exception e )
			{
				Console.WriteLine( "Error exporting the project:\n" + e );
				return false;
			}
		}

		private ProjectExporter( Project project, string dest_file )
		{
			m_project = project;
			m_out = new BinaryWriter( new FileStream( dest_file, FileMode.Create, FileAccess.Write ), Encoding.ASCII );
		}

		/// <summary>
		/// Errors on flush or close are swallowed, so Dispose never throws out of the using block
		/// in Export.
		/// </summary>
		public void Dispose()
		{
			try
			{
				m_out.Flush();
				m_out.Close();
			}
			catch( Exception )
			{
			}
		}

		private void ExportProject()
		{
			m_out.Write( (UInt16)VERSION );

			ExportImages();
			ExportSounds();
			ExportFonts();

			m_out.Write( (UInt16)m_project.col_groups.Length );
			foreach( CollisionGroup group in m_project.col_groups )
				m_out.Write( group.collides_with );

			m_out.Write( (UInt16)m_project.scenes.Count );
			foreach( Scene scene in m_project.scenes )
				ExportScene( scene );
		}

		/// <summary>
		/// A file that fails to load is written as a 64x64 black image crossed by a red X, so the
		/// image count written first still matches the entries that follow.
		/// </summary>
		private void ExportImages()
		{
			string[] files = new string[0];
			try
				{ files = Directory.GetFiles( "Images", "*.png" ); }
			catch( Exception ) {}
			m_out.Write( (UInt16)files.Length );
			foreach( string filename in files )
			{
				Bitmap b = null;
				try
					{ b = (Bitmap)Bitmap.FromFile( filename ); }
				catch( Exception )
				{
					b = new Bitmap( 64, 64 );
					Graphics g = Graphics.FromImage( b );
					Pen p = new Pen( Brushes.Red, 3.0f );
					g.FillRectangle( Brushes.Black, 0, 0, b.Width, b.Height );
					g.DrawLine( p, 0, 0, b.Width, b.Height );
					g.DrawLine( p, b.Width, 0, 0, b.Height );
					p.Dispose();
					g.Dispose();
				}

				int w = b.Width, h = b.Height;

				// The name is the path returned by GetFiles, including the Images folder prefix,
				// while sounds and fonts store only the file name.
				WriteString( filename );
				m_out.Write( (UInt16)w );
				m_out.Write( (UInt16)h );
				// Pixels go row by row, top to bottom, four bytes each in R, G, B, A order, so a
				// 2x2 image adds 16 bytes after its size.
				for( int y = 0; y < h; y++ )
				{
					for( int x = 0; x < w; x++ )
					{
						Color c = b.GetPixel( x, y );
						m_out.Write( c.R );
						m_out.Write( c.G );
						m_out.Write( c.B );
						m_out.Write( c.A );
					}
				}
				b.Dispose();
			}
		}

		private void ExportSounds()
		{
			string[] files = new string[0];
			try
				{ files = Directory.GetFiles( "Sounds", "*.wav" ); }
			catch( Exception ) {}
			m_out.Write( (UInt16)files.Length );
			foreach( string filename in files )
			{
				// A sound that cannot be read is written with length 0, keeping its name entry in
				// the list.
				byte[] bits = new byte[0];
				try
				{
					using( var fs = new FileStream( filename, FileMode.Open, FileAccess.Read ) )
					{
						bits = new byte[fs.Length];
						for( int off = 0; off < bits.Length; off += fs.Read(bits,off,bits.Length-off) )
							;
					}
				}
				catch( Exception )
				{
					bits = new byte[0];
				}

				WriteString( Path.GetFileName( filename ) );
				// The length is an Int32 here, unlike the UInt16 counts used elsewhere.
				m_out.Write( bits.Length );
				m_out.Write( bits );
			}
		}

		private void ExportFonts()
		{
			string[] files = new string[0];
			try
				{ files = Directory.GetFiles( "Fonts", "*.txt" ); }
			catch( Exception ) {}
			m_out.Write( (UInt16)files.Length );
			foreach( string filename in files )
			{
				// If the font file fails to load, the default BWFont is written under the file's
				// name.
				var fnt = new BWFont();
				try
					{ fnt = new BWFont( filename ); }
				catch( Exception ) {}

				WriteString( Path.GetFileName( filename ) );
				m_out.Write( (Int16)(fnt.space_size) );
				m_out.Write( (Int16)(fnt.char_space) );
				m_out.Write( (UInt16)(fnt.chars.Count) );

				foreach( BWChar c in fnt.chars.Values )
				{
					System.Diagnostics.Debug.Assert( c.data.Length == c.w*c.h );
					m_out.Write( (byte)c.ch );
					m_out.Write( (byte)c.w );
					m_out.Write( (byte)c.h );
					// Each glyph pixel takes one byte, 1 for set and 0 for clear, w*h bytes per
					// character.
					foreach( bool b in c.data )
						m_out.Write( (byte)(b ? 1 : 0) );
				}
			}
		}

		private void ExportScene( Scene scene )
		{
			WriteString( scene.name );

			var scale = scene.ExportScale;

			m_out.Write( (UInt16)scene.objects.Count );
			foreach( SceneObject obj in scene.objects )
				ExportSceneObject( obj, scale );

			m_out.Write( (UInt16)scene.links.Count );
			foreach( SceneLink link in scene.links )
				ExportSceneLink( link, scale );
		}

		private void ExportSceneObject( SceneObject obj, float scale )
		{
			WriteString( obj.name );
			WriteString( obj.GameId );
			WriteString( obj.ImageName );
			WriteString( obj.ImageNameAlt );
			WriteString( obj.LinkObject );
			m_out.Write( obj.ImageScale * scale );
			m_out.Write( obj.ImagePosX * scale );
			m_out.Write( obj.ImagePosY * scale );
			m_out.Write( (byte)obj.ImageDrawLayer );
			m_out.Write( (byte)obj.ImageDrawMode );
			m_out.Write( (byte)obj.Type );
			m_out.Write( (byte)obj.ColGroup );
			m_out.Write( (byte)(obj.NoForceFromOtherScenes ? 1 : 0) );
			m_out.Write( obj.Weight );

			// The bounding box's width and height go through MathUtil.Length, and the result is
			// scaled like the other distances.
			float dist = MathUtil.Length( new PointF( obj.BoundingBox.Width, obj.BoundingBox.Height ) );
			m_out.Write( dist * scale );
			WritePointF( obj.Center, scale );

			m_out.Write( (UInt16)obj.points.Count );
			// Points are stored relative to the object's center. With scale 2, a point at (15,10)
			// and center (10,10) is written as (10,0).
			foreach( SceneObjectPoint p in obj.points )
				WritePointF( MathUtil.Sub( p.pos, obj.Center ), scale );
		}

		private void ExportSceneLink( SceneLink link, float scale )
		{
			WriteString( link.name );
			WriteString( link.LinkObject1 );
			WriteString( link.LinkObject2 );
			WritePointF( link.Position, scale );
		}

		/// <summary>
		/// Null is written as length 0. With the ASCII encoding each char takes one byte after the
		/// UInt16 length.
		/// </summary>
		private void WriteString( string str )
		{
			char[] chars = str == null ? new char[0] : str.ToCharArray();
			m_out.Write( (UInt16)chars.Length );
			m_out.Write( chars );
		}

		private void WritePointF( PointF pt )
		{
			m_out.Write( pt.X );
			m_out.Write( pt.Y );
		}

		private void WritePointF( PointF pt, float scale )
		{
			m_out.Write( pt.X * scale );
			m_out.Write( pt.Y * scale );
		}
	}
}
