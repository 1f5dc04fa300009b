// Stand-in for the Beebyte obfuscator (Beebyte.Obfuscator): the [Skip] attribute that keeps a type's names unobfuscated.
using System;

namespace Beebyte.Obfuscator
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class SkipAttribute : Attribute
    {
    }
}
