/*
 * Hands the framework a new GICBlock instance each time GetModule is called.
 */
using ChromatixFramework;

namespace GIC
{
    public class EntryPoint
    {
        //  Required constructor
        public EntryPoint()
        {
        }

        public IChromatixModule GetModule()
        {
            return new GICBlock();
        }
    }
}
