/*
 * Supplies the three chapter entries that the chapter list reads through ChapterSaves. Each entry
 * pairs a title text and an image from the content provider with a SaveFile. The constructor
 * builds the default entries: chapter one points at a fresh save starting in Scene0000, and
 * chapters two and three have no save. The first later read of ChapterSaves then fills chapters
 * two and three from Chapter2.sav and Chapter3.sav in the save directory, once per instance. The
 * chapterSaves list and the loadedSaveFiles flag are the state shared between the property and the
 * private builders.
 */
namespace FreedomQuest.Episode101
{
    using FreedomQuest.Common.Logic;
    using FreedomQuest.Common.SaveLoad;
    using FreedomQuest.Common.Services;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Implements a SaveAndLoad services with three chapters.
    /// </summary>
    public class CustomSaveAndLoadServices : SaveAndLoadServices
    {
        #region Constants

        private const string chapter2FileName = "Chapter2.sav";
        private const string chapter3FileName = "Chapter3.sav";
        
        #endregion

        #region Data Members

        /// <summary>
        /// Holds exactly three entries after the constructor, indexes 0 to 2 for chapters one to
        /// three. CreateChapterSaves uses a count of 3 to tell that they already exist.
        /// </summary>
        private List<ChapterSaveFile> chapterSaves = new List<ChapterSaveFile>(); // Cached copies of the chapters.
        /// <summary>
        /// Set before any file is read, so the disk load runs once. It stays false while
        /// DiskServices is null, so a later read tries again.
        /// </summary>
        private bool loadedSaveFiles;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the CustomSaveAndLoadServices.
        /// </summary>
        public CustomSaveAndLoadServices(GameServices gameServices, GameStateManager gameStateManager)
            : base(gameServices, gameStateManager)
        {
            this.CreateChapterSaves();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the chapter save games.
        /// </summary>
        public override IList<ChapterSaveFile> ChapterSaves
        {
            get
            {
                // Every read goes through CreateChapterSaves. After the constructor has run, that
                // call only triggers the one-time disk load.
                this.CreateChapterSaves();

                return this.chapterSaves;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Saves the entire gameplay to a savefile.
        /// </summary>
        public override void SaveGameLatestState()
        {
            base.SaveGameLatestState();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Creates the ChapterSaveFile.
        /// </summary>
        private void CreateChapterSaves()
        {
            // The constructor's call finds the list empty and builds the defaults. Every later
            // call finds three entries and goes on to the load instead.
            if (this.chapterSaves.Count == 3) // Chapters already created.
            {
                this.GetChapterSaveFiles();
                return;
            }

            // Chapter one is never read from disk: its entry always starts a new game at
            // Scene0000.
            SaveFile fromBeginningSaveFile = new SaveFile();
            fromBeginningSaveFile.CurrentSceneId = "Scene0000";
            this.chapterSaves.Add(new ChapterSaveFile(
                this.GameServices.UIServices.ContentProvider.GetText("Chapter1Title"),
                this.GameServices.UIServices.ContentProvider.GetImage("Chapters/Chapter1Image"),
                fromBeginningSaveFile));

            this.chapterSaves.Add(new ChapterSaveFile(
                this.GameServices.UIServices.ContentProvider.GetText("Chapter2Title"),
                this.GameServices.UIServices.ContentProvider.GetImage("Chapters/Chapter2Image"),
                null));

            this.chapterSaves.Add(new ChapterSaveFile(
                this.GameServices.UIServices.ContentProvider.GetText("Chapter3Title"),
                this.GameServices.UIServices.ContentProvider.GetImage("Chapters/Chapter3Image"),
                null));
        }

        private void GetChapterSaveFiles()
        {
            if (this.GameServices.DiskServices == null)
            {
                return;
            }

            if (this.loadedSaveFiles)
            {
                return;
            }
            // Must be set before the assignments below. Writing through this.ChapterSaves calls
            // the getter, which re-enters this method, and because the flag is already true that
            // nested call returns at once instead of recursing.
            this.loadedSaveFiles = true;

            // The file checks and loads all happen between OpenContainer and CloseContainer.
            this.GameServices.DiskServices.OpenContainer();

            if (File.Exists(this.Chapter2FilePath))
            {
                this.ChapterSaves[1] = new ChapterSaveFile(
                    this.GameServices.UIServices.ContentProvider.GetText("Chapter2Title"),
                    this.GameServices.UIServices.ContentProvider.GetImage("Chapters/Chapter2Image"),
                    SaveFile.LoadFromFile(this.Chapter2FilePath));

                // Chapter three is looked up only when chapter two's file exists, so a
                // Chapter3.sav without a Chapter2.sav leaves chapter three with no save.
                if (File.Exists(this.Chapter3FilePath))
                {
                    this.ChapterSaves[2] = new ChapterSaveFile(
                         this.GameServices.UIServices.ContentProvider.GetText("Chapter3Title"),
                         this.GameServices.UIServices.ContentProvider.GetImage("Chapters/Chapter3Image"),
                         SaveFile.LoadFromFile(this.Chapter3FilePath));
                }
            }
            this.GameServices.DiskServices.CloseContainer();
        }

        /// <summary>
        /// Writes LatestSave to disk and replaces the cached entry, so the chapter list shows it
        /// without reading the file again.
        /// </summary>
        private void SaveChapter2()
        {
            this.LatestSave.SaveToFile(this.Chapter2FilePath);
            this.ChapterSaves[1] = new ChapterSaveFile(
                        this.GameServices.UIServices.ContentProvider.GetText("Chapter2Title"),
                        this.GameServices.UIServices.ContentProvider.GetImage("Chapters/Chapter2Image"),
                        this.LatestSave);
        }

        /// <summary>
        /// Same as SaveChapter2, for the third entry and Chapter3.sav.
        /// </summary>
        private void SaveChapter3()
        {
            this.LatestSave.SaveToFile(this.Chapter3FilePath);
            this.ChapterSaves[2] = new ChapterSaveFile(
                        this.GameServices.UIServices.ContentProvider.GetText("Chapter3Title"),
                        this.GameServices.UIServices.ContentProvider.GetImage("Chapters/Chapter3Image"),
                        this.LatestSave);
        }

        /// <summary>
        /// Built from DiskServices.SaveDirectoryPath on every read, so it always uses the current
        /// value of that path.
        /// </summary>
        private string Chapter2FilePath
        {
            get { return Path.Combine(this.GameServices.DiskServices.SaveDirectoryPath, CustomSaveAndLoadServices.chapter2FileName); }
        }

        private string Chapter3FilePath
        {
            get { return Path.Combine(this.GameServices.DiskServices.SaveDirectoryPath, CustomSaveAndLoadServices.chapter3FileName); }
        }

        #endregion
    }
}
