// Stand-in for Tessera.TesseraGenerateOptions (Tessera procedural generation asset): seed and callbacks of one run.
using System;

namespace Tessera
{
    public class TesseraGenerateOptions
    {
        public int seed;

        public Action<TesseraCompletion> onComplete;

        public Action<string, float> progress;
    }
}
