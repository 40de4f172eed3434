using SyroZo.UI;
using SyroZo.UI.Localization;

namespace FreedomQuest.Common.SaveLoad
{
    /// <summary>
    /// Represents a save file for a single chapter.
    /// </summary>
    public class ChapterSaveFile
    {
        /// <summary>
        /// Title and image are localized content, so the file-selection screen can show them in the
        /// current language.
        /// </summary>
        ILocalizedContent<string> chapterTitle;
        ILocalizedContent<IImage> chapterImage;
        /// <summary>
        /// Progress details for the chapter live in the SaveFile; this class only pairs them with
        /// what the selection screen displays.
        /// </summary>
        SaveFile saveFile;

        /// <summary>
        /// Initializes an instance of ChapterSaveFile
        /// </summary>
        /// <param name="chapterTitle">The title of the chapter</param>
        /// <param name="chapterImage">The image of the chapter, which will be displayed on the select file page</param>
        /// <param name="saveFile">The save file instance holding details about the current progress</param>
        public ChapterSaveFile(ILocalizedContent<string> chapterTitle, ILocalizedContent<IImage> chapterImage, SaveFile saveFile)
        {
            this.chapterTitle = chapterTitle;
            this.chapterImage = chapterImage;
            this.saveFile = saveFile;
        }

        public ILocalizedContent<string> ChapterTitle
        {
            get { return chapterTitle; }
        }
        public ILocalizedContent<IImage> ChapterImage
        {
            get { return chapterImage; }
        }
        public SaveFile SaveFile
        {
            get { return saveFile; }
        }
    }
}
