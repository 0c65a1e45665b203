/*
 * Stores a Width by Height grid of values in one flat row-major array, where cell (x, y) sits at
 * index x + y * Width; in a 4-wide buffer, (1, 2) is index 9. The indexer ignores coordinates
 * outside the grid, returning default(T) on read and dropping writes.
 */
namespace ALVITIA.Retail.Tourplanner.Maps
{
    public class PixelBuffer<T>
    {
        public readonly int Width;
        public readonly int Height;
        public T[] Pixels;

        public PixelBuffer(int width, int height)
        {
            this.Width = width;
            this.Height = height;
            this.Pixels = new T[width * height];
        }

        public T this[int x, int y]
        {
            get
            {
                if (x < 0 || y < 0 || x >= this.Width || y >= this.Height)
                {
                    return default(T);
                }
                return this.Pixels[x + (y * this.Width)];
            }

            set
            {
                if (x < 0 || y < 0 || x >= this.Width || y >= this.Height)
                {
                    return;
                }
                this.Pixels[x + (y * this.Width)] = value;
            }
        }

        public double GetZeroPercentage()
        {
            int zero_count = 0;
            for (int x = 0; x < Width; x++)
            {
                for (int y = 0; y < Height; y++)
                {
                    if (Equals(Pixels[x + (y * Width)], default(T)))
                    {
                        zero_count++;
                    }
                }
            }
            // This is the fraction of cells equal to default(T), from 0 to 1; a buffer with no
            // cells gives NaN.
            return ((double)zero_count) / ((double)(this.Width * this.Height));
        }
    }
}
