/*
 * Loads an image file into per-pixel arrays and scores how similar two images are. readFromFile
 * decodes the bitmap into a row-major matrix of packed RGB values plus a separate alpha matrix,
 * and the constructor then counts the pixels of each colour. ujemanje takes the opaque pixels of
 * one image and checks whether each pixel's colour appears within one pixel of the same place in
 * the other image, weighting each pixel by the inverse of its colour's count. primerjajSliki runs
 * this check in both directions and keeps the lower score.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System;


namespace TestJava
{
    /// <summary>
    /// Predstavlja na pomnilniku programa shranjeno sliko.
    /// </summary>
    public class Slika
    {
        private string path;

        /// <summary>
        /// Indexed as [row, column]. Each int packs a colour as 0xRRGGBB, with no alpha.
        /// </summary>
        private int[,] rgb;

        /// <summary>
        /// Uses the same indexing as rgb. Only pixels with alpha 0xFF take part in the comparisons
        /// and in the transition counts.
        /// </summary>
        private byte[,] alpha;

        private int width;
        private int height;

        private double widthDIP;
        private double heightDIP;

        private double dpiX;
        private double dpiY;
        private int bitsPerPixel;

        //  kljuc: barva v formatu "FF00FF", vrednost: stevilo pixelov s to barvo
        private Dictionary<string, int> colorFrequencies;

        /// <summary>
        /// Konstruktor, ki sliki doda se sanjo poti.
        /// </summary>
        private Slika(int[,] imageRgbData, byte[,] alpha, int width, int height, double wdip, double hdip, double dpix, double dpiy, int bpp, string path) :
            this(imageRgbData, alpha, width, height, wdip, hdip, dpix, dpiy, bpp)
        {
            this.path = path;
        }

        /// <summary>
        /// Konstruktor, ki pokliče frekvence barv.
        /// </summary>
        /// <param name="imageRgbData">matrika pikslov v formatu RGB za posamezno sliko</param>
        /// <param name="width">širina slike</param>
        /// <param name="height">višina slike</param>
        /// <param name="wdip">širina slike v enotah DIP ("device-independent pixel")</param>
        /// <param name="hdip">višina slike v enotah DIP</param>
        /// <param name="dpix">x resolucija slike</param>
        /// <param name="dpiy">y resolucija slike</param>
        /// <param name="bpp">število bitov na piksel</param>
        private Slika(int[,] imageRgbData, byte[,] alpha, int width, int height, double wdip, double hdip, double dpix, double dpiy, int bpp)
        {
            this.rgb = imageRgbData;
            this.alpha = alpha;
            this.width = width;
            this.height = height;
            this.widthDIP = wdip;
            this.heightDIP = hdip;
            this.dpiX = dpix;
            this.dpiY = dpiy;
            this.bitsPerPixel = bpp;
            // Counted once here. ujemanje later uses these counts as pixel weights, so they must
            // describe this same rgb matrix.
            this.colorFrequencies = frekvenceBarv(imageRgbData, width, height);
        }

        /// <param name="data">matrika pikslov v obliki RGB</param>
        private static Dictionary<string, int> frekvenceBarv(int[,] data, int w, int h)
        {
            Dictionary<string, int> result = new Dictionary<string, int>(); // HASH TABLE

            for (int vrsta = 0; vrsta < h; vrsta++)
            {
                for (int stolpec = 0; stolpec < w; stolpec++)
                {
                    int value = data[vrsta, stolpec];
                    // Packed values never exceed 0xFFFFFF, so "X6" always gives six uppercase hex
                    // digits; for example, 0x00FF00 becomes "00FF00". Every pixel is counted,
                    // including transparent ones.
                    string color = value.ToString("X6"); // izpisan v šestmestnem hex formatu
                    int cnt = 0;
                    if (result.TryGetValue(color, out cnt))
                    {

                        result[color] = cnt + 1;
                    }
                    else
                    {
                        result[color] = 1;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Metoda se uporabi za branje slike iz datoteke.
        /// </summary>
        /// <param name="path">pot do datoteke s sliko</param>
        /// <returns>vrne instanco razreda <code>Slika</code> v primeru uspešnega prebranih pikslov</returns>
        public static Slika readFromFile(string path)
        {
            string ime = Path.GetFileName(path);

            Stream imageStreamSource = null;
            try
            {
                // A missing file returns null without a message. Access errors, I/O errors and
                // other failures print a message and also return null.
                imageStreamSource = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (FileNotFoundException) { return null; }
            catch (UnauthorizedAccessException) { Console.WriteLine("[Napaka]: nimate pravic za dostop do datoteke <{0}>.", ime); return null; }
            catch (IOException) { Console.WriteLine("[Napaka]: napaka pri branju iz datoteke <{0}>.", ime); return null; }
            catch (System.Exception e) { Console.WriteLine("[Napaka]: {0}", e.Message); return null; }

            Bitmap slika = new Bitmap(imageStreamSource);

            System.Drawing.Imaging.ColorPalette pal = slika.Palette;
            // Images with a colour palette are rejected with a warning and null. The bitmap and
            // stream are released before returning.
            if (pal.Entries.Length != 0)
            {
                Console.WriteLine("[Opozorilo]: png slika {0} ima paleto.", ime);
                slika.Dispose();
                imageStreamSource.Close();
                return null;
            }

            int width = slika.Width;
            int height = slika.Height;
            double widthDIP, heightDIP, dpiX, dpiY;
            widthDIP = 1.0;
            heightDIP = 1.0;
            dpiX = slika.HorizontalResolution;
            dpiY = slika.VerticalResolution;

            int bpp = Image.GetPixelFormatSize(slika.PixelFormat);

            int[,] imageRgbData = new int[height, width];
            byte[,] alpha = new byte[height, width];

            // read value for each pixel in image
            int stevec = 0; // za testiranje pravilnega delovanja
            // GetPixel takes (x, y), so the outer loop runs over columns. Each result is stored at
            // [j, i] so the arrays stay row-major.
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    stevec++; // test

                    System.Drawing.Color barva = slika.GetPixel(i, j);
                    // NOTE: premik bitov in RGB redosled je zato ker se lahko pojavi do kakšnih težav pri odkrivanju oddaljenih pikslov med slikama... ni nobene razlike če je RGB ali BGR in je v decimalni obliki ali HEX, vendar je bolje da je v
                    // HEXU in podobno, kot v algoritmu...!
                    byte r = barva.R;
                    byte g = barva.G;
                    byte b = barva.B;
                    byte a = barva.A;

                    // For example, R=0x12, G=0x34, B=0x56 gives 0x123456. Alpha is stored apart,
                    // so two pixels with the same colour compare equal whatever their
                    // transparency.
                    int rgb = b << 0 | g << 8 | r << 16;

                    imageRgbData[j, i] = rgb;
                    alpha[j, i] = a;
                }
            }

            if (stevec != width * height)
            {
                Console.WriteLine("[Napaka]: dekodiranje png slike {0}.", ime);
                return null;
            }

            slika.Dispose();
            imageStreamSource.Close();
            return new Slika(imageRgbData, alpha, width, height, widthDIP, heightDIP, dpiX, dpiY, bpp, path);
        }

        /// <summary>
        /// Counts how many of the pixel's lower and right neighbours differ from it, from 0 to 2. A
        /// neighbour past the last row or column is skipped, so each adjacent pair is checked once.
        /// </summary>
        private static int UpDownLeftRight(int[,] t, int vrstica, int stolpec, int stVrstic, int stStolpcev)
        {
            int precejo = 0;
            if (vrstica < stVrstic - 1)
            {
                if (t[vrstica, stolpec] != t[vrstica + 1, stolpec]) precejo++;
            }
            if (stolpec < stStolpcev - 1)
            {
                if (t[vrstica, stolpec] != t[vrstica, stolpec + 1]) precejo++;
            }
            return precejo;
        }

        /// <summary>
        /// Adds up UpDownLeftRight over opaque pixels only. In a fully opaque 2x2 image with A B in
        /// the first row and A A in the second, (0,0) differs to the right and (0,1) differs below,
        /// which gives 2.
        /// </summary>
        private int steviloPrehodovMedBarvami()
        {
            int[,] t = this.rgb;
            int prehodov = 0;
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    if (alpha[i, j] == 0xFF)
                    {
                        prehodov += UpDownLeftRight(t, i, j, height, width);
                    }
                }
            }
            return prehodov;
        }

        /// <summary>
        /// Returns true when the colour of a at (vrstica, stolpec) occurs anywhere in b within
        /// toleranca rows and columns of that spot, clipped at the borders. With Toleranca set to
        /// 1, the search covers at most a 3x3 block. The empty branches skip rows and columns that
        /// fall outside the image.
        /// </summary>
        private static bool pikselVOkolici(int[,] a, int[,] b, int vrstica, int stolpec, int stVrstic, int stStolpcev, int toleranca)
        {
            int y = -1 * toleranca;
            while (y <= toleranca)
            {
                int i = vrstica + y;
                if (i < 0 || i >= stVrstic) { }
                else
                {
                    int x = -1 * toleranca;
                    while (x <= toleranca)
                    {
                        int j = stolpec + x;
                        if (j < 0 || j >= stStolpcev) { }
                        else
                        {
                            if (a[vrstica, stolpec] == b[i, j])
                                return true;
                        }
                        x++;
                    }
                }
                y++;
            }
            return false;
        }

        private static int Toleranca = 1;

        /// <summary>
        /// Ignore leaves pure white (FFFFFF) pixels out of the score altogether, while Include
        /// counts them like any other colour.
        /// </summary>
        private enum WhiteColor { Ignore, Include }

        private double ujemanje(Slika other, WhiteColor belaBarva)
        {
            int[,] c1 = this.rgb;
            int[,] c2 = other.rgb;
            Dictionary<String, int> f1 = this.ColorFrequencies;
            Dictionary<String, int> f2 = other.ColorFrequencies;

            // The indexing into c2 below relies on both images having equal dimensions.
            if (width != other.width || height != other.height)
            {
                /* sliki sta različnih dimenzij */
                Console.WriteLine();
                Console.WriteLine("[Opozorilo]: sliki <{0}> in <{1}> sta razlicih dimenzij.", FileName, other.FileName);
                return 0;
            }

            // Counts opaque pixels that share the top-left pixel's colour. The score is 0 only
            // when this count reaches width times height, that is, when every pixel is opaque and
            // of one colour.
            int odstopanjeOdOspredevalne = 0;
            string ospredevalna = c1[0, 0].ToString("X6");

            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    if (alpha[i, j] == 0xFF)
                    {
                        string c1_ij = c1[i, j].ToString("X6");
                        if (c1_ij.Equals(ospredevalna))
                            odstopanjeOdOspredevalne++;
                    }
                }
            }
            if (odstopanjeOdOspredevalne == height * width) return 0; // celotna slika je ospredevalne barve

            double zadetki = 0.0;
            double vsi = 0.0;
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    if (alpha[i, j] == 0xFF)
                    {
                        string c1_ij = c1[i, j].ToString("X6"); // format prikaza: 6 hexadecimalnih znakov, velikost rgb vrednosti potem doseže do 16777216
                        if (f1.ContainsKey(c1_ij))
                        {
                            int numPixelsOfColor = f1[c1_ij];
                            if (!c1_ij.Equals("FFFFFF") || belaBarva == WhiteColor.Include)
                            {
                                // A colour's pixels together add at most 1 to vsi, however large
                                // its area. For example, a colour with 4 pixels gives 0.25 per
                                // pixel; if 3 of them find a match, it adds 0.75 to zadetki and
                                // 1.0 to vsi. Transparent pixels still count towards the total, so
                                // a colour that is partly transparent adds less than 1.
                                double odtenek_obstaja = 1.0 / numPixelsOfColor;
                                vsi += odtenek_obstaja;
                                if (pikselVOkolici(c1, c2, i, j, height, width, Toleranca))
                                {
                                    zadetki += odtenek_obstaja;
                                }
                            }
                        }
                    }
                }
            }

            // When no pixel qualifies, because all are transparent or only white ones remain under
            // Ignore, the result is 0 and no division takes place.
            if (vsi == 0) return 0;

            return zadetki / vsi;
        }

        public double primerjajSliki(Slika other)
        {
            // First this image's colours are sought in other with white ignored, then other's
            // colours in this image with white included, so both missing and extra content lower
            // the score.
            double u1 = ujemanje(other, WhiteColor.Ignore);
            double u2 = other.ujemanje(this, WhiteColor.Include);

            int prehodov1 = steviloPrehodovMedBarvami();
            int prehodov2 = other.steviloPrehodovMedBarvami();

            int minPrehodov = prehodov1 < prehodov2 ? prehodov1 : prehodov2;
            int maxPrehodov = prehodov2 > prehodov1 ? prehodov2 : prehodov1;

            double pp = (double)minPrehodov / (double)maxPrehodov;

            if (double.IsNaN(u2)) return u1;
            else return Math.Min(u1, u2);
        }

        public Dictionary<string, int> ColorFrequencies { get { return colorFrequencies; } }
        public string FileName { get { return Path.GetFileName(path); } }
        public int Width { get { return width; } }
        public int Height { get { return height; } }
    }
}
