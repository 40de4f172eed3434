namespace FreedomQuest.Common.Services
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Storage;
    using Microsoft.Xna.Framework.GamerServices;

    using SyroZo.ContentObjects;

    using FreedomQuest.Common.Unlockables;
    using FreedomQuest.Common.SaveLoad;

    #endregion

    #region Using Alias Directives

    using SGameServices = FreedomQuest.Common.Services.GameServices;

    #endregion

    // -----

    /// <summary>
    /// Represents a service that manages the unlockable content.
    /// </summary>
    public class UnlockablesManager
    {
        #region Fields

        private const string rootNodeName = "Unlockables";
        private const string artworksNodeName = "Artworks";
        private const string awardsNodeName = "Awards";
        private const string customDataNodeName = "CustomData";

        private const string isUnlockedNodeName = "IsUnlocked";
        private const string isNewlyUnlockedNodeName = "IsNewlyUnlocked";

        private const string unlockablesSaveFileName = "Unlockables.dat";

        /// <summary>
        /// Keyed by the asset name used as ID; a later duplicate asset name overwrites the earlier
        /// entry while both stay in the list.
        /// </summary>
        private Dictionary<string, Award> awardById = new Dictionary<string, Award>();
        private Dictionary<string, Artwork> artworksById = new Dictionary<string, Artwork>();

        #endregion

        /// <summary>
        /// Initializes a new instance of <see cref="UnlockablesManager"/> type.
        /// </summary>
        /// <param name="gameServices">A collection of game services.</param>
        public UnlockablesManager(GameServices gameServices)
        {
            this.GameServices = gameServices;

            this.Awards = new List<Award>();
            this.Artworks = new List<Artwork>();
        }

        #region Properties

        /// <summary>
        /// Gets a list of all <see cref="Award"/>s.
        /// </summary>
        public List<Award> Awards { get; private set; }

        /// <summary>
        /// Gets a list of all <see cref="Artwork"/>s.
        /// </summary>
        public List<Artwork> Artworks { get; private set; }

        /// <summary>
        /// Gets a definition of all game services.
        /// </summary>
        protected GameServices GameServices { get; private set; }

        #endregion        

        #region Events

        /// <summary>
        /// Occurs when an artwork is unlocked.
        /// </summary>
        public event EventHandler<ArtworkUnlockedEventArgs> ArtworkUnlocked;
        /// <summary>
        /// Every unlock ends in a full save to disk, so handlers run before the file reflects the
        /// unlock.
        /// </summary>
        private void RaiseArtworkUnlocked(Artwork artwork)
        {
            if (this.ArtworkUnlocked != null)
                this.ArtworkUnlocked(this,
                    new ArtworkUnlockedEventArgs(artwork));

            this.Save();
        }

        /// <summary>
        /// Occurs when an award is unlocked.
        /// </summary>
        public event EventHandler<AwardUnlockedEventArgs> AwardUnlocked;
        /// <summary>
        /// Same order as for artworks: handlers first, then the whole unlockables file is
        /// rewritten.
        /// </summary>
        private void RaiseAwardUnlocked(Award award)
        {
            if (this.AwardUnlocked != null)
                this.AwardUnlocked(this,
                    new AwardUnlockedEventArgs(award));

            this.Save();
        }

        #endregion

        #region Updating

        /// <summary>
        /// Gets a value indicating whether an award was unlocked in this frame.
        /// </summary>
        protected bool AwardUnlockedInThisFrame { get; private set; }

        /// <summary>
        /// Gets a value indicating whether an artwork was unlocked in this frame.
        /// </summary>
        protected bool ArtworkUnlockedInThisFrame { get; private set; }        

        /// <summary>
        /// Updates this service.
        /// </summary>
        internal void Update(float elapsedTime)
        {
            // With no storage device the per-frame flags are never cleared and derived updates
            // never run.
            if (this.GameServices.DiskServices.StorageDevice == null)
                return;

            // A different device counts as a new player, so the lists are rebuilt and progress
            // reloaded from that device's file. The first device seen also triggers this, since
            // the previous one starts as null.
            if (this.GameServices.DiskServices.StorageDevice != this.previousStorageDevice)
                this.InitializeForNewPlayer();

            this.previousStorageDevice = this.GameServices.DiskServices.StorageDevice;

            // Derived types see this frame's unlock flags before they are reset below.
            this.OnUpdate(elapsedTime);

            // Cleared after the update, so the flags only stay true for the rest of the frame in
            // which an unlock happened.
            this.AwardUnlockedInThisFrame = false;
            this.ArtworkUnlockedInThisFrame = false;
        }

        #endregion

        #region Getting Entities by Id

        /// <summary>
        /// Gets the <see cref="Award"/> that matches the given id.
        /// </summary>
        /// <param name="id">An id of an <see cref="Award"/>.</param>
        public Award GetAwardById(string id)
        {
            // Throws KeyNotFoundException for an unknown id; lists are empty until a storage
            // device has been seen.
            return this.awardById[id];
        }

        /// <summary>
        /// Gets the <see cref="Artwork"/> that matches the given id.
        /// </summary>
        /// <param name="id">An id of an <see cref="Artwork"/>.</param>
        public Artwork GetArtworkById(string id)
        {
            return this.artworksById[id];
        }

        #endregion

        #region Save & Load

        /// <summary>
        /// Writes every artwork, award and custom data to one file, replacing it whole; does
        /// nothing without a storage device.
        /// </summary>
        internal void Save()
        {
            if (this.GameServices.DiskServices.StorageDevice == null)
                return;

            // Root node:
            SaveDataNode saveData = new SaveDataNode(rootNodeName);

            // Artworks node:
            SaveDataNode artworksNode = new SaveDataNode(artworksNodeName);

            foreach (Artwork artwork in this.Artworks)
            {
                SaveDataNode artworkNode = new SaveDataNode(artwork.ID);

                // Invariant culture keeps "True"/"False" readable by bool.Parse on load.
                artworkNode.Attributes[isUnlockedNodeName] = artwork.IsUnlocked.ToString(
                    System.Globalization.CultureInfo.InvariantCulture);

                artworkNode.Attributes[isNewlyUnlockedNodeName] = artwork.IsNewlyUnlocked.ToString(
                    System.Globalization.CultureInfo.InvariantCulture);

                artworksNode.ChildNodes.Add(artworkNode);
            }

            saveData.ChildNodes.Add(artworksNode);

            // Awards node:
            SaveDataNode awardsNode = new SaveDataNode(awardsNodeName);

            foreach (Award award in this.Awards)
            {
                SaveDataNode awardNode = new SaveDataNode(award.ID);

                // Written with the default ToString, which gives the same "True"/"False" text as
                // the artwork lines.
                awardNode.Attributes[isUnlockedNodeName] = award.IsUnlocked.ToString();
                awardNode.Attributes[isNewlyUnlockedNodeName] = award.IsNewlyUnlocked.ToString();

                awardsNode.ChildNodes.Add(awardNode);
            }

            saveData.ChildNodes.Add(awardsNode);

            // Custom data node:
            SaveDataNode customDataNode = new SaveDataNode(customDataNodeName);

            // Derived types fill the custom node before it is attached and written.
            this.SaveCustomData(customDataNode);

            saveData.ChildNodes.Add(customDataNode);

            // Save node to disk!
            this.GameServices.DiskServices.OpenContainer();
            // FileMode.Create truncates the old file, so a failure while writing can leave it
            // partial.
            using (FileStream fileStream = new FileStream(this.UnlockablesSaveFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                saveData.Save(fileStream);
            }
            this.GameServices.DiskServices.CloseContainer();
        }

        /// <summary>
        /// Restores flags onto the items already built from content; saved entries for IDs no
        /// longer present are ignored.
        /// </summary>
        private void Load()
        {
            if (this.GameServices.DiskServices.StorageDevice == null)
                return;

            SaveDataNode saveData = null;

            this.GameServices.DiskServices.OpenContainer();
            // A missing file is not an error: every item keeps its fresh, locked state.
            if (File.Exists(this.UnlockablesSaveFilePath))
            {
                using (FileStream fileStream = new FileStream(this.UnlockablesSaveFilePath, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    saveData = SaveDataNode.Load(fileStream);
                }
            }
            this.GameServices.DiskServices.CloseContainer();

            if (saveData != null)
            {
                // Load artworks node:
                SaveDataNode artworksNode = saveData.ChildNodes[artworksNodeName];

                SaveDataNode artworkNode;
                foreach (Artwork artwork in this.Artworks)
                {
                    artworkNode = artworksNode.ChildNodes[artwork.ID];
                    // Items added to content after the file was written have no node and stay
                    // locked.
                    if (artworkNode != null)
                    {
                        artwork.IsUnlocked = bool.Parse(artworkNode.Attributes[isUnlockedNodeName]);
                        artwork.IsNewlyUnlocked = bool.Parse(artworkNode.Attributes[isNewlyUnlockedNodeName]);
                    }
                }

                // Load awards node:
                SaveDataNode awardsNode = saveData.ChildNodes[awardsNodeName];

                SaveDataNode awardNode;
                foreach (Award award in this.Awards)
                {
                    awardNode = awardsNode.ChildNodes[award.ID];
                    if (awardNode != null)
                    {
                        award.IsUnlocked = bool.Parse(awardNode.Attributes[isUnlockedNodeName]);
                        award.IsNewlyUnlocked = bool.Parse(awardNode.Attributes[isNewlyUnlockedNodeName]);
                    }
                }

                // Load custom data:
                SaveDataNode customDataNode = saveData.ChildNodes[customDataNodeName];
                this.LoadCustomData(customDataNode);
            }
            else
            {
                // Derived types are still called, with null, so they can reset to defaults when
                // there is no file.
                this.LoadCustomData(null);
            }
        }

        #endregion

        #region Update & Save & Load with Virtual Methods

        /// <summary>
        /// Allows derived types to update itself.
        /// </summary>
        protected virtual void OnUpdate(float elapsedTime)
        {
            // nop
        }

        /// <summary>
        /// Allows derived types to save their data in the unlockables save file.
        /// </summary>
        protected virtual void SaveCustomData(SaveDataNode saveData)
        {
            // nop
        }

        /// <summary>
        /// Allows derived types to load data from the unlockables save file.
        /// </summary>
        protected virtual void LoadCustomData(SaveDataNode saveData)
        {
            // nop
        }

        #endregion  

        #region Respond to Events

        /// <summary>
        /// Responds to the game's "loading" event.
        /// </summary>
        /// <param name="saveFile">A save file that's being loaded.</param>
        protected internal virtual void OnGameLoad(SaveFile saveFile)
        {
            // nop
        }

        /// <summary>
        /// Responds to the game's "ended" event.
        /// </summary>
        protected internal virtual void OnGameEnd()
        {
            // nop
        }

        #endregion

        #region Awarding and Artwork Unlocking

        /// <summary>
        /// Unlocks the award that matches the specified ID.
        /// </summary>
        protected bool UnlockAward(string id)
        {
            Award award = null;

            // Returns false for an unknown ID or one already unlocked, so the event and save
            // happen once per item.
            if (this.awardById.TryGetValue(id, out award) &&
                award.IsUnlocked == false)
            {
                award.IsUnlocked = true;
                award.IsNewlyUnlocked = true;

                this.AwardUnlockedInThisFrame = true;
                this.RaiseAwardUnlocked(award);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlocks the artwork that matches the specified ID.
        /// </summary>
        /// <param name="id">An ID of an artwork.</param>
        public bool UnlockArtwork(string id)
        {
            Artwork artwork = null;

            // Same rule as awards: only the first unlock of a known ID raises the event and saves.
            if (this.artworksById.TryGetValue(id, out artwork) &&
                artwork.IsUnlocked == false)
            {
                artwork.IsUnlocked = true;
                artwork.IsNewlyUnlocked = true;

                this.ArtworkUnlockedInThisFrame = true;
                this.RaiseArtworkUnlocked(artwork);

                return true;
            }

            return false;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Loads all awards and artworks and then loads unlockable content data from disk.
        /// </summary>
        private void InitializeForNewPlayer()
        {
            // Rebuilt from content for each player so no progress carries over from the previous
            // device.
            this.Awards.Clear();
            this.awardById.Clear();

            IEnumerable<string> awardAssetNames = this.GameServices.DiskServices.UIContent.GetAssetNames("UI/Extras/Awards");

            Award award;
            foreach (string awardAssetName in awardAssetNames)
            {
                // Assets ending in "-thumb" are thumbnails of another entry, not entries of their
                // own; e.g. "A1" and "A1-thumb" make one award with ID "A1".
                if (awardAssetName.EndsWith("-thumb") == false)
                {
                    award = new Award();
                    award.ID = awardAssetName;
                    award.Title = this.GameServices.UIServices.ContentProvider.GetText(awardAssetName + "_Title");
                    award.Description = this.GameServices.UIServices.ContentProvider.GetText(awardAssetName + "_Description");
                    award.Image = this.GameServices.UIServices.ContentProvider.GetImage("Extras/Awards/" + awardAssetName);
                    award.Thumbnail = this.GameServices.UIServices.ContentProvider.GetImage("Extras/Awards/" + awardAssetName + "-thumb");

                    this.Awards.Add(award);
                    this.awardById[award.ID] = award;
                }
            }

            this.Artworks.Clear();
            this.artworksById.Clear();

            IEnumerable<string> artworkAssetNames = this.GameServices.DiskServices.UIContent.GetAssetNames("UI/Extras/Artworks");

            Artwork artwork;
            foreach (string artworkAssetName in artworkAssetNames)
            {
                if (artworkAssetName.EndsWith("-thumb") == false)
                {
                    artwork = new Artwork();
                    artwork.ID = artworkAssetName;
                    artwork.Image = this.GameServices.UIServices.ContentProvider.GetImage("Extras/Artworks/" + artworkAssetName);
                    artwork.Thumbnail = this.GameServices.UIServices.ContentProvider.GetImage("Extras/Artworks/" + artworkAssetName + "-thumb");

                    this.Artworks.Add(artwork);
                    this.artworksById[artwork.ID] = artwork;
                }
            }

            // Must run after both lists are built, since loading only matches saved nodes to
            // existing items.
            this.Load();
        }

        private string UnlockablesSaveFilePath
        {
            get { return Path.Combine(this.GameServices.DiskServices.SaveDirectoryPath, unlockablesSaveFileName); }
        }

        #endregion

        #region Data

        private StorageDevice previousStorageDevice;

        #endregion
    }
}
