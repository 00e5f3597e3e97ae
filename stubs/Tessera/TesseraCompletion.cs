// Stand-in for Tessera.TesseraCompletion (Tessera procedural generation asset): the result of one generation.
using System.Collections.Generic;

namespace Tessera
{
    public class TesseraCompletion
    {
        public bool success;

        public IList<TesseraTileInstance> tileInstances;
    }
}
