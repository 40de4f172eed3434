/*
 * Holds one input binding: a game action paired with the names of a primary and a secondary key.
 * It has a parameterless constructor for serializers, and its property setters store a null key
 * name as an empty string.
 */
using System;

using FreedomQuest.Common.Control;

namespace FreedomQuest.Common.Configuration
{
    public class MappedAction
    {
        private GameInputActions action;
        private string primaryKeyName;
        private string secondaryKeyName;

        //Serialization

        public MappedAction()
        {
        }
        public MappedAction(GameInputActions action, string primaryKeyName, string secondaryKeyName)
        {
            this.action = action;
            // Assigning through the properties rather than the fields applies the null-to-empty
            // rule, so a binding built here never holds a null name. An instance from the
            // parameterless constructor returns null from each key getter until that setter runs.
            this.PrimaryKeyName = primaryKeyName;
            this.SecondaryKeyName = secondaryKeyName;
        }

        public GameInputActions Action { get { return this.action; } set { this.action = value; } }
        public string PrimaryKeyName 
        { 
            get 
            { 
                return this.primaryKeyName; 
            } 
            set 
            { 
                this.primaryKeyName = value;
                if (this.primaryKeyName == null)
                    this.primaryKeyName = string.Empty;
            } 
        }
        public string SecondaryKeyName 
        { 
            get 
            { 
                return this.secondaryKeyName; 
            } 
            set 
            { 
                this.secondaryKeyName = value;
                if (this.secondaryKeyName == null)
                    this.secondaryKeyName = string.Empty;
            } 
        }
    }    
}
