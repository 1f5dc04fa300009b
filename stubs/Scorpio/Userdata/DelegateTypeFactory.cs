// Stand-in for Scorpio's Scorpio.Userdata.DelegateTypeFactory: turns a script function into a C#
// delegate of a given type (the game's DelegateFactory implements it).
using System;

namespace Scorpio.Userdata
{
    public interface DelegateTypeFactory
    {
        Delegate CreateDelegate(Type type, ScriptFunction func);
    }
}
