namespace Tools.GameTypes.GameObjects.AttachedObjects
{
    /// <summary>
    /// A named point on a bone, such as a hand or a face location.
    /// </summary>
    public class AttachedLocator : AttachedObject
    {
    }
}
