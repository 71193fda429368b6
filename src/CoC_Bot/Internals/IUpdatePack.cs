/*
 * Declares one untyped call that takes an object and returns an object.
 */
namespace CoC_Bot.Internals
{
    public interface IUpdatePack
    {
        object DoStuff(object param);
    }
}
