/*
 * SignatureDimension turns a width, height and density into a set of layout coordinates and sizes.
 * Each value is the raw width or height divided by Density, through CalculateDensity, times a
 * fixed factor; most values use one factor on Android and another on every other platform. X
 * values and widths come from PhoneHeight, while Y values and heights come from PhoneWidth.
 * Everything is computed once in the constructor. No calculation depends on another, as each reads
 * only the four inputs.
 */
using QuadeVio.Catalyst.Enums;

namespace QuadeVio.Catalyst.ValueObjects
{
    public class SignatureDimension
    {
        public SignatureDimension(double width, double height, double density, AppPlatform platform)
        {
            PhoneWidth = width;
            PhoneHeight = height;
            Density = density;
            Platform = platform;

            // The inputs are assigned above before any calculation because every Calculate method
            // reads them.
            CalculateNameX();
            CalculateNameY();

            CalculateSignatureWidth();
            CalculateSignatureHeight();

            CalculateY();
            CalculateX();

            CalculateCancelY();
            CalculateCancelX();

            CalculateSaveY();
            CalculateSaveX();
            
        }

        public double PhoneWidth { get; private set; }
        public double PhoneHeight { get; private set; }
        public double Density { get; private set; }
        public AppPlatform Platform { get; private set; }
        public double SignatureY { get; private set; }
        public double SignatureX { get; private set; }
        public double SignatureWidth { get; private set; }
        public double SignatureHeight { get; private set; }
        public double SaveY { get; private set; }
        public double SaveX { get; private set; }
        public double CancelY { get; private set; }
        public double CancelX { get; private set; }
        public double NameY { get; private set; }
        public double NameX { get; private set; }

        /// <summary>
        /// Uses the same factor on every platform. For example, height 1920 at density 3 gives 640,
        /// so NameX is 240.
        /// </summary>
        private void CalculateNameX()
        {
            var phoneHeight = CalculateDensity(PhoneHeight);
            var x = phoneHeight * 0.375;

            NameX = x;
        }

        /// <summary>
        /// For example, width 1080 at density 3 gives 360, so NameY is 90 on Android and 99.72
        /// elsewhere.
        /// </summary>
        private void CalculateNameY()
        {
            var phoneWidth = CalculateDensity(PhoneWidth);

            if (Platform == AppPlatform.Android)
            {
                var y = phoneWidth * 0.25;
                NameY = y;

                return;
            }

            var y2 = phoneWidth * 0.277;
            NameY = y2;
        }

        /// <summary>
        /// The int cast truncates toward zero, so widths and heights are whole numbers while
        /// positions keep their fractions. For 640 units, Android gives (int)540.16 = 540 and other
        /// platforms give (int)521.6 = 521.
        /// </summary>
        private void CalculateSignatureWidth()
        {
            var phoneHeight = CalculateDensity(PhoneHeight);

            if (Platform == AppPlatform.Android)
            {
                var width = (int)(phoneHeight * 0.844);
                SignatureWidth = width;

                return;
            }

            var width2 = (int)(phoneHeight * 0.815);
            SignatureWidth = width2;
        }

        /// <summary>
        /// For 360 units, Android gives (int)160.2 = 160 and other platforms give (int)147.816 =
        /// 147.
        /// </summary>
        private void CalculateSignatureHeight()
        {
            var phoneWidth = CalculateDensity(PhoneWidth);

            if (Platform == AppPlatform.Android)
            {
                var height = (int)(phoneWidth * 0.445);
                SignatureHeight = height;

                return;
            }

            var height2 = (int)(phoneWidth * 0.4106);
            SignatureHeight = height2;
        }

        private void CalculateY()
        {
            var phoneWidth = CalculateDensity(PhoneWidth);

            if (Platform == AppPlatform.Android)
            {
                var y = phoneWidth * 0.611;
                SignatureY = y;

                return;
            }

            var y2 = phoneWidth * 0.652;
            SignatureY = y2;
        }

        /// <summary>
        /// The result is negated, so for positive height and density SignatureX is negative. For
        /// 640 units it is -110.08 on Android and -78.08 elsewhere.
        /// </summary>
        private void CalculateX()
        {
            var phoneHeight = CalculateDensity(PhoneHeight);

            if (Platform == AppPlatform.Android)
            {
                var x = phoneHeight * 0.172;
                SignatureX = x * -1;

                return;
            }

            var x2 = phoneHeight * 0.122;
            SignatureX = x2 * -1;
        }

        /// <summary>
        /// For 360 units, CancelY is 59.76 on Android and 73.8 elsewhere.
        /// </summary>
        private void CalculateCancelY()
        {
            var phoneWidth = CalculateDensity(PhoneWidth);

            if (Platform == AppPlatform.Android)
            {
                var y = phoneWidth * 0.166;
                CancelY = y;

                return;
            }

            var y2 = phoneWidth * 0.205;
            CancelY = y2;
        }

        private void CalculateCancelX()
        {
            var phoneHeight = CalculateDensity(PhoneHeight);
            var x = phoneHeight * 0.046;

            CancelX = x;
        }

        /// <summary>
        /// Public, so callers can convert other raw values the same way. Density must be non-zero,
        /// since zero yields infinity or NaN.
        /// </summary>
        public double CalculateDensity(double value)
        {
            return value / Density;
        }

        /// <summary>
        /// The factor is above 1 here, so for 360 units SaveY is 529.92 on Android and 530.28
        /// elsewhere.
        /// </summary>
        private void CalculateSaveY()
        {
            var phoneWidth = CalculateDensity(PhoneWidth);

            if (Platform == AppPlatform.Android)
            {
                var y = phoneWidth * 1.472;
                SaveY = y;

                return;
            }

            var y2 = phoneWidth * 1.473;
            SaveY = y2;
        }

        /// <summary>
        /// There is no platform branch here; 640 units give 29.952.
        /// </summary>
        private void CalculateSaveX()
        {
            var phoneHeight = CalculateDensity(PhoneHeight);
            var x = phoneHeight * 0.04680;

            SaveX = x;
        }
    }
}
