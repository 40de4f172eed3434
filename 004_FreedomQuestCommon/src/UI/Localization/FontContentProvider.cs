namespace FreedomQuest.Common.UI.Localization
{
    using System;
    using System.Collections.Generic;

    using SyroZo.ContentObjects.FontPipeline;
    using SyroZo.ContentObjects.SymbolFontPipeline;
    using SyroZo.SceneManagement;
    using SyroZo.UI;
    using SyroZo.UI.Localization;
    using SyroZo.Utilities.ContentManagement;

    /// <summary>
    /// Provides fonts.
    /// </summary>
    internal class FontContentProvider : ILocalizedContentProvider<IGraphicalFont>
    {
        /// <summary>
        /// The scene manager.
        /// </summary>
        private SceneManager sceneManager;

        /// <summary>
        /// The content manager.
        /// </summary>
        private IContentManager content;

        /// <summary>
        /// Fonts of all cultures.
        /// </summary>
        private Dictionary<string, Dictionary<string, IGraphicalFont>> fonts = new Dictionary<string, Dictionary<string, IGraphicalFont>>();

        /// <summary>
        /// Fonts of the current culture.
        /// </summary>
        private Dictionary<string, IGraphicalFont> currentCultureFonts;

        /// <summary>
        /// The symbol font.
        /// </summary>
        private SymbolFontData symbols;

        /// <summary>
        /// The current culture name.
        /// </summary>
        private string currentCultureName;

        /// <summary>
        /// Initializes a new instance of the <see cref="FontContentProvider"/> class.
        /// </summary>
        /// <param name="sceneManager">The scene manager.</param>
        /// <param name="content">The content manager.</param>
        public FontContentProvider(SceneManager sceneManager, IContentManager content)
        {
            this.sceneManager = sceneManager;
            this.content = content;

            // A missing symbol font is fatal at construction, since every font built later wraps
            // it.
            if (content.AssetFileExists("UI/Fonts/Symbols/SymbolFont"))
            {
                this.symbols = content.Load<SymbolFontData>("UI/Fonts/Symbols/SymbolFont");
            }
            else
            {
                throw new ApplicationException("There is no symbol font in media directory.");
            }
        }

        /// <summary>
        /// Gets a content by its name.
        /// </summary>
        /// <param name="fontName">The name of the font.</param>
        /// <returns>The font.</returns>
        public IGraphicalFont GetFont(string fontName)
        {
            IGraphicalFont font = null;

            // CurrentCultureName must be set before the first call, or currentCultureFonts is
            // still null and this throws.
            this.currentCultureFonts.TryGetValue(fontName, out font);
            if (font == null)
            {
                Font xnaFont = null;

                string fontFileName = GetFontFileName(fontName, this.currentCultureName);

                try
                {
                    // Fonts load lazily on first request and are then cached per culture, so each
                    // file is loaded at most once per culture.
                    xnaFont = this.content.Load<Font>(fontFileName);
                }
                catch (System.IO.FileNotFoundException)
                {
                    // The rethrow adds the font and culture names to the message but drops the
                    // original exception.
                    throw new System.IO.FileNotFoundException("There is no font file with the name '" + fontName + "' for culture '" + this.currentCultureName + "'.");
                }

                ParagraphedFont myFont = new ParagraphedFont(xnaFont, this.symbols);
                font = myFont;

                this.currentCultureFonts[fontName] = font;
            }

            return font;
        }

        /// <summary>
        /// Gets or sets the current culture name.
        /// </summary>
        public string CurrentCultureName
        {
            get
            {
                return this.currentCultureName;
            }

            set
            {
                // Switching culture reuses any fonts already cached for that culture instead of
                // reloading them.
                this.currentCultureName = value;
                this.GetCurrentCultureFonts();
            }
        }

        /// <summary>
        /// Gets font content blocks of a content block.
        /// </summary>
        /// <param name="contentName">The name of the content block.</param>
        /// <returns>The content blocks of the content.</returns>
        public ILocalizedContent<IGraphicalFont> this[string contentName]
        {
            get
            {
                return new LocalizedFontContent(this, contentName);
            }
        }

        /// <summary>
        /// Gets content blocks of the current culture.
        /// </summary>
        private void GetCurrentCultureFonts()
        {
            this.currentCultureFonts = null;
            this.fonts.TryGetValue(this.currentCultureName, out this.currentCultureFonts);

            if (this.currentCultureFonts == null)
            {
                this.currentCultureFonts = new Dictionary<string, IGraphicalFont>();
                this.fonts[this.currentCultureName] = this.currentCultureFonts;
            }
        }

        /// <summary>
        /// Gets the file name by the font name and culture name.
        /// </summary>
        /// <param name="fontName">The name of the font.</param>
        /// <param name="cultureName">The culture name.</param>
        /// <returns>The font file name.</returns>
        private static string GetFontFileName(string fontName, string cultureName)
        {
            // The case-insensitive "neutral" culture maps to the bare file name; any other culture
            // adds a suffix, e.g. "SmallFont" with "fr-FR" gives "UI/Fonts/SmallFont-fr-FR".
            if (string.Compare(cultureName, "neutral", true) == 0)
            {
                return "UI/Fonts/" + fontName;
            }
            else
            {
                return "UI/Fonts/" + fontName + "-" + cultureName;
            }
        }
    }
}
