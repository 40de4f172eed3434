using SyroZo.UI.Localization;
using SyroZo.UI;

namespace FreedomQuest.Common.UI.Localization
{
    /// <remarks>
    /// Because ContentPipelines are proceeded before xml<->object serialization, therefore the Image, and ContentImage is not serialized in membor xml files.
    /// 
    /// So, this class is added to make sure serialization succeeded without having to resolve cross-member references/dependence.
    /// </remarks>
    public class NonLocalizedImage : ILocalizedContent<IImage>
    {
        /// <summary>
        /// Holds one image for every language; Value never changes with locale.
        /// </summary>
        private IImage image;

        public NonLocalizedImage(IImage image)
        {
            this.image = image;
        }

        public IImage Value
        {
            get { return image; }
        }
    }
}
