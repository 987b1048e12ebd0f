/*
 * Delegate types for argument-free callbacks and BinaryReader message handlers.
 */
using System.IO;

namespace BaseLib
{
    public static class Delegates
    {
        public delegate void Void();
        public delegate void Message(BinaryReader reader);
    }
}
