/*
 * Builds a monochrome bitmap font, a table of on/off pixel grids per character, from a text file.
 * The file's first three lines give the space width, the gap between characters and a mode. RAW
 * reads hand-drawn character images from the file itself. FONT renders each listed character with
 * a system font and crops it to its inked pixels. Both store each glyph in the chars table, keyed
 * by its character.
 */
using System;
using System.Drawing;
using System.IO;
using System.Collections;

namespace PinballEditor
{
    public class BWChar
    {
        public char ch;
        public int w, h;
        /// <summary>
        /// Pixels are stored row by row, so pixel (x, y) is at index x + y * w; every pixel starts
        /// off.
        /// </summary>
        public bool[] data;

        public BWChar(char ch, int w, int h)
        {
            this.ch = ch;
            this.w = w; this.h = h;
            this.data = new bool[w * h];
        }
    }

    public class BWFont
    {
        public int space_size = 2;
        public int char_space = 1;

        /// <summary>
        /// Maps each char to its BWChar; a character defined twice keeps the last one loaded.
        /// </summary>
        public Hashtable chars = new Hashtable();

        public BWFont() { }

        public BWFont(string filename)
        {
            using (StreamReader sr = new StreamReader(filename))
            {
                // read parameters
                space_size = int.Parse(sr.ReadLine());
                char_space = int.Parse(sr.ReadLine());
                string mode = sr.ReadLine().Trim();

                // Any mode other than RAW or FONT, after trimming, stops loading with an
                // exception.
                if (mode == "RAW") ReadRawChars(sr);
                else if (mode == "FONT") ReadFontChars(sr);
                else throw new Exception("Unknown font mode '" + mode + "'!");
            }
        }

        private void ReadRawChars(StreamReader r)
        {
            string line = r.ReadLine();
            // Each pass handles one ':x' header and the image rows under it. The inner loop stops
            // on the next header and leaves it in line for the following pass, so no header is
            // skipped.
            while (true)
            {
                if (line == null) return;
                // Blank lines are skipped only before the first header; a blank line after a
                // header counts as an empty image row.
                if (line == "") { line = r.ReadLine(); continue; }

                if (line.Length != 2 || line[0] != ':')
                    throw new Exception("Invalid font char line '" + line + "' (must be like ':x')");

                // read character image
                char ch = line[1];
                var rows = new ArrayList();
                int maxlen = 0;
                while (true)
                {
                    line = r.ReadLine();
                    if (line == null) break;
                    if (line.Length > 0 && line[0] == ':') break;
                    rows.Add(line);
                    // Width is the longest row, so shorter rows leave their right-hand pixels off.
                    // For example, rows '##' and '#' give a 2 by 2 glyph with one pixel off.
                    maxlen = Math.Max(maxlen, line.Length);
                }

                // using these rows, make the char
                BWChar bch = new BWChar(ch, maxlen, rows.Count);
                for (int y = 0; y < bch.h; y++)
                {
                    string line2 = (string)rows[y];
                    for (int x = 0; x < line2.Length; x++)
                    {
                        int pos = x + y * bch.w;
                        bch.data[pos] = (line2[x] != ' ');
                    }
                }
                chars[bch.ch] = bch;
            }
        }

        private void ReadFontChars(StreamReader r)
        {
            // Expects the family name, then the size in pixels, then one line listing every
            // character to render.
            string family = r.ReadLine().Trim();
            float size = Util.ParseFloat(r.ReadLine());
            Font font = new Font(family, size, GraphicsUnit.Pixel);

            string line = r.ReadLine().Trim();
            foreach (char c in line)
            {
                BWChar bch = GetFontChar(font, c);
                chars[bch.ch] = bch;
            }
            font.Dispose();
        }

        private BWChar GetFontChar(Font f, char ch)
        {
            // Each character is drawn white on a black 100 by 100 canvas at the origin; anything
            // drawn outside that area is not kept.
            Bitmap img = new Bitmap(100, 100);
            Graphics g = Graphics.FromImage(img);
            StringFormat format = new StringFormat(StringFormatFlags.FitBlackBox | StringFormatFlags.NoClip);

            g.FillRectangle(System.Drawing.Brushes.Black, 0, 0, img.Width, img.Height);
            g.DrawString("" + ch, f, System.Drawing.Brushes.White, PointF.Empty, format);
            format.Dispose();
            g.Dispose();

            // find the bounds of the drawn pixels
            int minx = -1;
            int miny = -1;
            int maxx = -1;
            int maxy = -1;

            // minx is the first column with a pixel whose red value is above 128. maxx is reset at
            // every empty column that follows inked ones, so it ends one past the last inked
            // column and spans gaps inside the glyph. For example, ink in columns 3 to 5 gives
            // minx 3, maxx 6 and width 3.
            bool in_block = false;
            for (int x = 0; x < img.Width; x++)
            {
                bool empty = !HasPixels(img, x, 0, 0, 1, img.Height);
                if (!empty && minx < 0) minx = maxx = x;
                if (empty) { if (in_block) maxx = x; }
                in_block = !empty;
            }
            in_block = false;
            for (int y = 0; y < img.Height; y++)
            {
                bool empty = !HasPixels(img, 0, y, 1, 0, img.Width);
                if (!empty && miny < 0) miny = maxy = y;
                if (empty) { if (in_block) maxy = y; }
                in_block = !empty;
            }
            // A character that draws nothing leaves every bound at -1, giving a 0 by 0 glyph.
            int w = maxx - minx;
            int h = maxy - miny;

            BWChar bch = new BWChar(ch, w, h);
            for (int yy = 0; yy < h; yy++)
            {
                for (int xx = 0; xx < w; xx++)
                {
                    Color col = img.GetPixel(minx + xx, miny + yy);
                    bch.data[xx + yy * w] = col.R > 128;
                }
            }
            img.Dispose();
            
            return bch;
        }

        /// <summary>
        /// Steps amt pixels from (x, y) by (x_add, y_add) and returns true at the first pixel whose
        /// red value is above 128; columns use step (0, 1) and rows use (1, 0).
        /// </summary>
        private bool HasPixels(Bitmap bmap, int x, int y, int x_add, int y_add, int amt)
        {
            while (amt-- > 0)
            {
                if (bmap.GetPixel(x, y).R > 128) return true;
                x += x_add; y += y_add;
            }
            return false;
        }
    }
}
