/*
 * Declares an InputWrapper class with only an empty public constructor.
 */
using ZalviDor.Common;

namespace ZalviDor.GameSystem.FighterCloning
{
    public class InputWrapper
    {
        public InputWrapper() { }
    }
}
