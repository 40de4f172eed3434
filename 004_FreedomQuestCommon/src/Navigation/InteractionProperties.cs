/*
 * Holds the details of a single interaction: its kind, the object involved in the world, the
 * object held in hand, and the localized text that goes with it. All four values are set once in
 * the constructor and only exposed through getters, so an instance cannot change after it is
 * created.
 */
using SyroZo.UI.Localization;
using FreedomQuest.Common.UI;
using SyroZo.Audio;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Control;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Navigation;
using SyroZo.Physics;

namespace FreedomQuest.Common.Navigation
{
    public class InteractionProperties
    {
        #region Variables

        private Interactions interaction;
        private GameObject objectInWorld;
        private GameObject objectInHand;
        private ILocalizedContent<string> text;

        #endregion Variables

        #region Initialization

        /// <summary>
        /// Takes each argument as given, with no null or consistency checks, so a caller may pass
        /// null for an object that does not apply to the interaction.
        /// </summary>
        public InteractionProperties(Interactions interaction, GameObject objectInWorld, GameObject objectInHand, ILocalizedContent<string> text)
        {
            this.interaction = interaction;
            this.objectInWorld = objectInWorld;
            this.objectInHand = objectInHand;
            this.text = text;
        }

        #endregion Initialization

        #region Public properties

        public Interactions Interaction
        {
            get { return this.interaction; }
        }


        public GameObject ObjectInWorld
        {
            get { return this.objectInWorld; }
        }


        public GameObject ObjectInHand
        {
            get { return this.objectInHand; }
        }


        public ILocalizedContent<string> Text
        {
            get { return this.text; }
        }
        #endregion Public properties
    }
}
