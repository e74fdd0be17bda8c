using System;

namespace HexagonGameProject.Data.Code
{
    /// <summary>
    /// Smooth 2D gradient noise in about -1..1; the same seed gives the same values.
    /// </summary>
    public static class Noise
    {
        private static int _seed;
        private static int[] _permutation = _createPermutation(0);

        public static int Seed
        {
            get => _seed;
            set
            {
                _seed = value;
                _permutation = _createPermutation(value);
            }
        }

        private static int[] _createPermutation(int inSeed)
        {
            var tmpRandom = new Random(inSeed);
            var tmpTable = new int[256];
            for (int i = 0; i < 256; i++)
                tmpTable[i] = i;
            // Shuffled once per seed, then doubled so lookups need no wrap.
            for (int i = 255; i > 0; i--)
            {
                int tmpSwap = tmpRandom.Next(i + 1);
                (tmpTable[i], tmpTable[tmpSwap]) = (tmpTable[tmpSwap], tmpTable[i]);
            }
            var tmpResult = new int[512];
            for (int i = 0; i < 512; i++)
                tmpResult[i] = tmpTable[i & 255];
            return tmpResult;
        }

        public static float Generate(float x, float y)
        {
            // A second, finer octave adds small hills and hollows to the broad shapes; the sum is
            // stretched so that nearly all values lie within -1..1.
            return (_gradientNoise(x, y) + 0.5f * _gradientNoise(x * 2 + 17.3f, y * 2 + 31.7f)) * 1.47f;
        }

        private static float _gradientNoise(float x, float y)
        {
            int tmpX = (int)Math.Floor(x) & 255;
            int tmpY = (int)Math.Floor(y) & 255;
            float tmpFracX = x - (float)Math.Floor(x);
            float tmpFracY = y - (float)Math.Floor(y);
            float tmpFadeX = _fade(tmpFracX);
            float tmpFadeY = _fade(tmpFracY);

            int tmpA = _permutation[tmpX] + tmpY;
            int tmpB = _permutation[tmpX + 1] + tmpY;

            float tmpBottom = _lerp(_gradient(_permutation[tmpA], tmpFracX, tmpFracY), _gradient(_permutation[tmpB], tmpFracX - 1, tmpFracY), tmpFadeX);
            float tmpTop = _lerp(_gradient(_permutation[tmpA + 1], tmpFracX, tmpFracY - 1), _gradient(_permutation[tmpB + 1], tmpFracX - 1, tmpFracY - 1), tmpFadeX);
            return _lerp(tmpBottom, tmpTop, tmpFadeY);
        }

        private static float _fade(float inT)
        {
            return inT * inT * inT * (inT * (inT * 6 - 15) + 10);
        }

        private static float _lerp(float inA, float inB, float inT)
        {
            return inA + inT * (inB - inA);
        }

        private static float _gradient(int inHash, float inX, float inY)
        {
            // Eight directions: the four axes and the four diagonals.
            switch (inHash & 7)
            {
                case 0: return inX + inY;
                case 1: return -inX + inY;
                case 2: return inX - inY;
                case 3: return -inX - inY;
                case 4: return inX;
                case 5: return -inX;
                case 6: return inY;
                default: return -inY;
            }
        }
    }
}
