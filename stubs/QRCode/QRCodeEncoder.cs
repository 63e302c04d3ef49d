// Stand-in for ThoughtWorks.QRCode's QRCodeEncoder, which no registry serves: the members that the
// program sets, and Encode, handed on to the QRCoder package.
using System.Drawing;
using System.Text;
using QRCoder;

namespace ThoughtWorks.QRCode.Codec
{
    public class QRCodeEncoder
    {
        public enum ENCODE_MODE { ALPHA_NUMERIC, NUMERIC, BYTE }
        public enum ERROR_CORRECTION { L, M, Q, H }

        public ENCODE_MODE QRCodeEncodeMode { get; set; } = ENCODE_MODE.BYTE;
        public ERROR_CORRECTION QRCodeErrorCorrect { get; set; } = ERROR_CORRECTION.M;
        /// <summary>1 to 40; 0 picks the smallest version that holds the text.</summary>
        public int QRCodeVersion { get; set; } = 7;
        /// <summary>Pixels a module.</summary>
        public int QRCodeScale { get; set; } = 4;

        /// <summary>A black-on-white QR symbol of the text, in the encoding given, with no quiet zone.</summary>
        public Bitmap Encode(string content, Encoding encoding)
        {
            var level = (QRCodeGenerator.ECCLevel)System.Enum.Parse(typeof(QRCodeGenerator.ECCLevel), QRCodeErrorCorrect.ToString());
            var eci = encoding.CodePage == 65001 ? QRCodeGenerator.EciMode.Utf8 : QRCodeGenerator.EciMode.Default;
            using (var generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(content, level, eci == QRCodeGenerator.EciMode.Utf8, false, eci, QRCodeVersion == 0 ? -1 : QRCodeVersion))
            {
                const int quiet = 4;
                int size = data.ModuleMatrix.Count - 2 * quiet;
                var image = new Bitmap(size * QRCodeScale, size * QRCodeScale);
                using (Graphics graphics = Graphics.FromImage(image))
                {
                    graphics.Clear(Color.White);
                    for (int y = 0; y < size; y++)
                        for (int x = 0; x < size; x++)
                            if (data.ModuleMatrix[y + quiet][x + quiet])
                                graphics.FillRectangle(Brushes.Black, x * QRCodeScale, y * QRCodeScale, QRCodeScale, QRCodeScale);
                }
                return image;
            }
        }
    }
}
