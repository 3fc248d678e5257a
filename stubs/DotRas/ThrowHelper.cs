// 替身：DotRas 库的内部 ThrowHelper，只含 RasOwnedCollection 调用到的成员。
using System;

namespace DotRas.Internal
{
    internal static class ThrowHelper
    {
        public static void ThrowArgumentNullException(string argumentName)
        {
            throw new ArgumentNullException(argumentName);
        }
    }
}
