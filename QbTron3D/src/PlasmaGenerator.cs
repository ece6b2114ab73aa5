/*
 * Produces an animated plasma effect as a flat grid of palette indices and turns those indices
 * into packed colours. Init must run first: it sizes every buffer from the given height and width
 * and fills pixels with a sum-of-sines base value per cell. Generate and ShiftPlasma then rewrite
 * the plasma buffer, both folding in the shared LastShift and wrapping modulo 255. GetColors looks
 * each index up in the 255-entry palette that one of the palette methods has filled. All state is
 * static, so one grid exists per process, and every buffer is laid out column by column at x *
 * height + y.
 */
using System;

namespace QbTron3D
{
    public static class PlasmaGenerator
    {
        private static int width;
        private static int height;
        /// <summary>
        /// Current palette index per cell, always reduced modulo 255 so it is a valid palette
        /// position; after the first ShiftPlasma call this field refers to the same array as
        /// newPlasmaBuffer.
        /// </summary>
        private static uint[] plasma;
        /// <summary>
        /// Output of GetColors, overwritten on every call rather than reallocated.
        /// </summary>
        private static uint[] colors;
        private static uint[] newPlasmaBuffer;
        /// <summary>
        /// Unshifted base value per cell from CalculatePixel, indexed [x, y]; Generate adds
        /// LastShift to these, so the animation never recomputes the sines.
        /// </summary>
        private static uint[,] pixels;

        /// <summary>
        /// Lookup from plasma index to packed colour; its 255 entries match the modulo 255 applied
        /// to every plasma value, so indices 0 to 254 are always in range.
        /// </summary>
        public static uint[] palette = new uint[255];
        /// <summary>
        /// param1 and param2 divide x and y inside the sines and so set the wavelength of the two
        /// straight waves, while param3 and param4 set their amplitude; Randomize redraws these
        /// four with the same bounds.
        /// </summary>
        public static double param1 = Common.Util.Random.Next(1, 16);
        public static double param2 = Common.Util.Random.Next(1, 8);
        public static double param3 = Common.Util.Random.Next(1, 8);
        public static double param4 = Common.Util.Random.Next(1, 16);
        /// <summary>
        /// param5 and param6 serve twice in CalculatePixel: truncated to int they are the Y and X
        /// centre of the radial wave, and a quarter of each is the amplitude of one of the two
        /// radial terms.
        /// </summary>
        public static double param5 = 128.0;
        public static double param6 = 128.0;
        public static double param7 = 128.0;
        public static double param8 = 128.0;
        /// <summary>
        /// Running palette offset, kept in 0..254 by ShiftPlasma and added to each base value by
        /// Init and GetPixel.
        /// </summary>
        public static uint LastShift { get; set; }

        /// <summary>
        /// Only stores the new values; pixels are recalculated from them just when Init runs again,
        /// so Generate keeps drawing the old pattern until then.
        /// </summary>
        public static void ChangeParameters(
            double _param1,
            double _param2,
            double _param3,
            double _param4,
            double _param5,
            double _param6,
            double _param7,
            double _param8)
        {
            param1 = _param1;
            param2 = _param2;
            param3 = _param3;
            param4 = _param4;
            param5 = _param5;
            param6 = _param6;
            param7 = _param7;
            param8 = _param8;
        }

        public static void Randomize()
        {
            param1 = Common.Util.Random.Next(1, 16);
            param2 = Common.Util.Random.Next(1, 8);
            param3 = Common.Util.Random.Next(1, 8);
            param4 = Common.Util.Random.Next(1, 16);
        }

        /// <summary>
        /// Takes height before width. The x-outer, y-inner loop advances cnt so cell (x, y) lands
        /// at x * height + y, the layout every other method assumes; with height 100, cell (2, 5)
        /// goes to index 205. Calling it again replaces all buffers, including the array plasma
        /// shares with newPlasmaBuffer.
        /// </summary>
        public static void Init(int _height, int _width)
        {
            width = _width;
            height = _height;
            plasma = new uint[width * height];
            colors = new uint[width * height];
            newPlasmaBuffer = new uint[width * height];
            pixels = new uint[width, height];
            var cnt = 0;
            for (var x = 0; x < width; x++)
            {
                for (var y = 0; y < height; y++)
                {
                    var pixel = CalculatePixel(x, y);
                    // Adding LastShift keeps a re-initialised grid at the same colour phase as the
                    // current animation.
                    plasma[cnt++] = (pixel + LastShift) % 255;
                    pixels[x, y] = pixel;
                }
            }
        }

        /// <summary>
        /// Rebuilds every cell from the base values plus LastShift in place in the plasma array and
        /// returns that same array, so a caller holding an earlier result sees it change.
        /// </summary>
        public static uint[] Generate()
        {
            GeneratePlasmaEvenLines();
            GeneratePlasmaOddLines();
            return plasma;
        }

        /// <summary>
        /// Each even column writes height entries and then skips the odd column's height, so
        /// column x lands at x * height.
        /// </summary>
        public static void GeneratePlasmaEvenLines()
        {
            var cnt = 0;
            for (var x = 0; x < width; x += 2)
            {
                for (var y = 0; y < height; y++)
                {
                    var pixel = GetPixel(x, y);
                    plasma[cnt++] = pixel % 255;
                }
                cnt += height;
            }
        }

        /// <summary>
        /// Each odd column writes height entries and then skips height, so it lands at x * height.
        /// </summary>
        public static void GeneratePlasmaOddLines()
        {
            var cnt = height; //we start with a skip to make it different from even lines 
            for (var x = 1; x < width; x += 2)
            {
                for (var y = 0; y < height; y++)
                {
                    var pixel = GetPixel(x, y);
                    plasma[cnt++] = pixel % 255;
                }
                cnt += height;
            }
        }

        /// <summary>
        /// Averages four waves, each offset by 128: sines of x and of y, and sines of the distance
        /// from (param6, param5) and from the origin, both distances divided by 9. The uint cast
        /// truncates the sum before the integer division by 4. With all sines at zero the sum is
        /// 512 and the result 128; with param3 7, param4 15 and param5 and param6 at 128,
        /// amplitudes 7 + 15 + 32 + 32 keep the result roughly between 106 and 149.
        /// </summary>
        private static uint CalculatePixel(int x, int y)
        {
            var centreX = (int)param6;
            var centreY = (int)param5;
            var color = (uint)(
                    128 + param3 * Math.Sin(x / param1) + //wish I knew what these magic numbers are
                    128 + param4 * Math.Sin(y / param2) +
                    128 + param5 / 4 * Math.Sin(Math.Sqrt((x - centreX) * (x - centreX) + (y - centreY) * (y - centreY)) / 9) +
                    128 + param6 / 4 * Math.Sin(Math.Sqrt(x * x + y * y) / 9)) / 4;

            return color;
        }

        /// <summary>
        /// Not reduced here; callers apply the modulo 255.
        /// </summary>
        private static uint GetPixel(int x, int y) { return pixels[x, y] + LastShift; }

        /// <summary>
        /// Fills all 255 entries as three mirrored bands. The first loop runs 51 times (i = 0, 5,
        /// ..., 250) and writes each colour at index and, after the increment, at 102 - index, so
        /// step 0 sets entries 0 and 101 and step 50 sets entry 51 twice, covering 0..101 with a
        /// red ramp that rises and falls.
        /// </summary>
        public static void RedYellowPallete()
        {
            var alpha = unchecked((int)0xFF000000); // maximum opacity. 
            var index = 0;

            for (var i = 0; i < 255; i += 5)
            {
                int blue = 0; 
                int green = 0;
                var red = i;
                var rgb = unchecked((uint)((red << 16) | (green << 8) | blue | alpha));
                palette[index++] = rgb;
                palette[102 - index] = rgb;
            }

            // Skipping the 51 mirrored entries moves index to 102, the start of the second band.
            index += 51;

            // Covers 102..203, mirrored through 306 - index; its shift order puts the values named
            // blue and green in bits 16-23 and 8-15 and the value named red in the low byte.
            for (var i = 0; i < 255; i += 5)
            {
                var red = 0;
                var green = i;
                var blue = i;
                var rgb = unchecked((uint)((blue << 16) | (green << 8) | red | alpha));
                palette[index++] = rgb;
                palette[306 - index] = rgb;
            }

            // index is now 153 + 51 = 204.
            index += 51;

            // 26 steps fill 204..229 going up and 254..229 through 459 - index, so the last
            // palette entry written is 254.
            for (var i = 0; i < 26; i++)
            {
                int blue = 0;
                var green = i * 10;
                var red = i * 9;
                var rgb = unchecked((uint)((red << 16) | (green << 8) | blue | alpha));
                rgb = (uint)(0x12000000 | rgb);
                palette[index++] = rgb;
                palette[459 - index] = rgb;
            }
        }


        /// <summary>
        /// Same 0..101, 102..203, 204..254 mirrored layout as RedYellowPallete with near-white
        /// colours: the first band dims from (255, 255, 255) to red and green 205 with blue 215 at
        /// i = 250, the second to 230 on every channel, the third to red and green 195 with blue
        /// 218 at i = 25.
        /// </summary>
        public static void WhiteSmokePallette()
        {
            var alpha = unchecked((int)0xFF000000); // maximum opacity. 
            var index = 0;

            for (int i = 0; i < 255; i += 5)
            {
                var blue = 255 - (int)(i * 0.16);
                int green = 255 - (int)(i * 0.20);
                var red = 255 - (int)(i * 0.20);
                var rgb = unchecked((uint)((red << 16) | (green << 8) | blue | alpha));
                palette[index++] = rgb;
                palette[102 - index] = rgb;
            }

            index += 51;

            for (var i = 0; i < 255; i += 5)
            {
                var red = 255 - (int)(i * 0.10);
                var green = 255 - (int)(i * 0.10);
                var blue = 255 - (int)(i * 0.10);
                var rgb = unchecked((uint)((blue << 16) | (green << 8) | red | alpha));
                palette[index++] = rgb;
                palette[306 - index] = rgb;
            }

            index += 51;

            for (int i = 0; i < 26; i++)
            {
                var blue = 255 - (int)(i * 1.51);
                var green = 255 - (int)(i * 2.42);
                var red = 255 - (int)(i * 2.42);
                var rgb = unchecked((uint)((red << 16) | (green << 8) | blue | alpha));
                rgb = (uint)(0x12000000 | rgb);
                palette[index++] = rgb;
                palette[459 - index] = rgb;
            }
        }


        /// <summary>
        /// Fills the palette in order with six loops of 51, 51, 51, 51, 25 and 26 entries, 255 in
        /// total. The first loop also mirrors into 102 - index, but the second loop then writes
        /// 51..101 itself and replaces those mirrored entries.
        /// </summary>
        public static void BlueYellow()
        {
            var alpha = unchecked((int)0xFF000000); // maximum opacity. 
            var index = 0;
            for (var i = 0; i < 51; i++)
            {
                const int red = 255;
                var green = 255 - i;
                var blue = 255 - (i * 4);
                var rgb = unchecked((uint)((red << 16) | (green << 8) | blue | alpha));
                palette[index++] = rgb;
                palette[102 - index] = rgb;
            }

            // Counting i down from 51 to 1 reverses the first ramp, so entries 51..101 climb back
            // from blue 51 and green 204 toward white.
            for (int i = 51; i > 0; i--)
            {
                const int red = 255;
                var green = 255 - i;
                var blue = 255 - i * 4;
                var rgb = unchecked((uint)((red << 16) | (green << 8) | blue | alpha));
                palette[index++] = rgb;
            }

            // Entries 102..152 fade from white as red drops by 4, green by 3 and blue by 1 per
            // step, reaching (55, 105, 205) at i = 50; the next loop reverses this over 153..203.
            for (var i = 0; i < 51; i++)
            {
                var red = 255 - i * 4;
                var green = 255 - i * 3;
                var blue = 255 - i;
                var rgb = unchecked((uint)((red << 16) | (green << 8) | blue | alpha));
                palette[index++] = rgb;
            }

            for (var i = 51; i > 0; i--)
            {
                var red = 255 - i * 4;
                var green = 255 - i * 3;
                var blue = 255 - i;
                var rgb = unchecked((uint)((red << 16) | (green << 8) | blue | alpha));
                palette[index++] = rgb;
            }

            // The last two loops cover 204..228 and 229..254 with a grey that dims to 183, then
            // runs from 180 back up to 255 at i = 0.
            for (int i = 0; i < 25; i++)
            {
                var red = 255 - i * 3;
                var green = 255 - i * 3;
                var blue = 255 - i * 3;
                var rgb = unchecked((uint)((red << 16) | (green << 8) | blue | alpha));
                rgb = (uint)(0x12000000 | rgb);
                palette[index++] = rgb;
            }

            for (int i = 25; i >= 0; i--)
            {
                var red = 255 - i * 3;
                var green = 255 - i * 3;
                var blue = 255 - i * 3;
                var rgb = unchecked((uint)((red << 16) | (green << 8) | blue | alpha));
                rgb = (uint)(0x12000000 | rgb);
                palette[index++] = rgb;
            }
        }

        /// <summary>
        /// Builds a palette with no alpha byte, symmetric around entry 127: step i writes entries i
        /// and 254 - i, and entry 127 gets the final colour. Red starts at 255 and is clamped
        /// there, green falls from 240 to 181 and blue rises from 0 to 29 at i = 126, each product
        /// truncated before clamping.
        /// </summary>
        public static void CylanexsGoodStuffPallette()
        {
            var index = 0;
            var red = 255;
            var green = 240;
            var blue = 0;
            uint rgb = 0;
            for (var i = 0; i < 127; i++)
            {
                var newR = red + (int)(i * 1.52343);
                if (newR > 255) newR = 255;
                var newG = green - (int)(i * 0.47244);
                if (newG < 0) newG = 0;
                var newB = blue + (int)(i * 0.23622);
                if (newB > 255) newB = 255;

                rgb = unchecked((uint)((newR << 16) | (newG << 8) | newB));

                palette[index++] = rgb;
                palette[255 - index] = rgb;
            }
            palette[127] = rgb;
        }


        /// <summary>
        /// Adds shift to every current index and to LastShift, both wrapped modulo 255, so a later
        /// Generate gives the same colours; index 250 with shift 10 becomes 260 % 255 = 5. Once
        /// plasma points at newPlasmaBuffer both fields share one array and later calls update it
        /// in place, which works because each cell is read before it is written at the same index.
        /// </summary>
        public static uint[] ShiftPlasma(uint shift)
        {
            var index = 0;
            LastShift = (LastShift + shift) % 255;
            for (var x = 0; x < width; x++)
            {
                for (var y = 0; y < height; y++)
                {
                    newPlasmaBuffer[index] = (plasma[index] + shift) % 255;
                    index++;
                }
            }
            plasma = newPlasmaBuffer;
            return newPlasmaBuffer;
        }

        /// <summary>
        /// Expects data laid out like plasma, at least width * height long with every value below
        /// 255, and returns the shared colors array, which the next call overwrites.
        /// </summary>
        internal static uint[] GetColors(uint[] data)
        {
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    colors[x * height + y] = palette[data[x * height + y]];
                }
            }
            return colors;
        }
    }
}
