/*
 * Contract for applying one UI element instance; eObj is passed by ref, so an implementer may
 * replace the caller's object.
 */
namespace RalsaTia.Core
{
    interface IPartElementApplyer 
    {
        bool Apply(Data.UIGenerateRule genRule, Data.UIContainer container, Data.UIElement e, int instanceIndex, ref object eObj);
    }
}
