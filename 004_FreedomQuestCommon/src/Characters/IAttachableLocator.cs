/*
 * A positioned 3D point that other positioned objects attach to and detach from.
 */
using SyroZo.Utilities.Core;

namespace FreedomQuest.Common.Characters
{
    public interface IAttachableLocator : IPositioned3D
    {
        void AttachObject(IPositioned3D objectToAttach);
        void DetachObject(IPositioned3D objectToDetach);
    }
}
