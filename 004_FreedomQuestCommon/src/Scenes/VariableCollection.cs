namespace FreedomQuest.Common.Scenes
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using FreedomQuest.Common.SaveLoad;

    /// <summary>
    /// A collection containing certain variables that can be manipulated
    /// by external calls.
    /// </summary>
    public class VariableCollection
    {
        /// <summary>
        /// Specifies the name of the node for all of the game variables.
        /// </summary>
        private const string variablesNodeName = "Variables";

        /// <summary>
        /// Specifies the name of the variable that indicates the total time played.
        /// </summary>
        private const string totalTimeName = "TotalTime";

        /// <summary>
        /// A variable that is incremented for each second that the player plays, but is 
        /// reset to zero when the player loads a save game.
        /// </summary>
        private const string lastSessionTimeName = "LastSessionTime";

        /// <summary>
        /// A indicator of how much the player has played in all game sessions.
        /// </summary>
        private float totalTime;

        /// <summary>
        /// A indicator of how much the player has played in the current game session.
        /// This is reset to zero when the player chooses to play a game using 
        /// "Load Game" menu.
        /// </summary>
        private float lastSessionTime;

        /// <summary>
        /// Stores all variables and their time stamps. 
        /// The first key is the variable name. This can be set to <c>true</c> by a script and either saved 
        /// or discarded with the rest of the game (like if the player loads a game from a previous save
        /// or exits the game without saving).
        /// </summary>
        private Dictionary<string, float> variables = new Dictionary<string, float>();

        /// <summary>
        /// Initializes a new instance of the <see cref="VariableCollection"/>.
        /// </summary>
        internal VariableCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VariableCollection"/>.
        /// </summary>
        /// <param name="variables">
        /// The variables to be set to the new variables.
        /// </param>
        /// <param name="totalTime">
        /// The total time to be set in the new instance of <see cref="VariableCollection"/>.
        /// </param>
        /// <param name="lastSessionTime">
        /// The value of the last session time.
        /// </param>
        private VariableCollection(Dictionary<string, float> variables, float totalTime, float lastSessionTime)
        {
            // The dictionary is copied, so a clone or loaded collection shares no entries with its
            // source.
            this.variables = new Dictionary<string, float>(variables);
            // The lastSessionTime argument is never assigned here, so clones and loaded
            // collections start with a session time of zero.
            this.totalTime = totalTime;
        }
        
        /// <summary>
        /// Updates the variable values.
        /// </summary>
        /// <param name="elapsedTime">
        /// The amount of time, in seconds, that has passed since the last call to this method.
        /// </param>
        internal void Update(float elapsedTime)
        {
            // Both clocks advance together. Only lastSessionTime is ever reset.
            this.totalTime += elapsedTime;
            this.lastSessionTime += elapsedTime;
        }

        /// <summary>
        /// Resets the last session time.
        /// </summary>
        internal void ResetLastSessionTime()
        {
            // This is called when a save is loaded, so the session time covers only the current
            // sitting.
            this.lastSessionTime = 0;
        }

        /// <summary>
        /// Sets the given global script variable to its true (default) value.
        /// </summary>
        /// <param name="variableName">
        /// The name of the variable to be set.
        /// </param>
        public void SetVariable(string variableName)
        {
            // These two names are stored beside the variables as save attributes, so a variable
            // using one of them would collide on load.
            if (variableName == totalTimeName || variableName == lastSessionTimeName)
            {
                throw new ArgumentException("The variable name '" + variableName + "' is reserved.", "variableName");
            }

            // The first set wins. Setting a variable again keeps its original time stamp.
            if (this.variables.ContainsKey(variableName))
            {
                return;
            }

            // The stored value is the total play time at the moment the variable was set. For
            // example, a variable set at 125.5 s stores 125.5.
            this.variables[variableName] = this.totalTime;
        }

        /// <summary>
        /// Determines whether the given variable is set or not.
        /// </summary>
        /// <param name="variableName">
        /// The name of the variable to be checked;
        /// </param>
        /// <param name="timeStamp">
        /// The value of this parameter is the amount of time the player has played in the gameplay
        /// session in which the variable has been set.
        /// </param>
        /// <returns>
        /// <c>true</c> if the variable is set; otherwise, <c>false</c>.
        /// </returns>
        public bool IsVariableSet(string variableName, out float timeStamp)
        {
            // The reserved-name check guards the out overload only. The overload below looks the
            // name up without it.
            if (variableName == totalTimeName || variableName == lastSessionTimeName)
            {
                throw new ArgumentException("The variable name '" + variableName + "' is reserved.", "variableName");
            }

            // timeStamp is 0 when the variable is not set.
            return variables.TryGetValue(variableName, out timeStamp);
        }

        /// <summary>
        /// Determines whether the given variable is set or not.
        /// </summary>
        /// <param name="variableName">
        /// The name of the variable to be checked;
        /// </param>
        /// <returns>
        /// <c>true</c> if the variable is set; otherwise, <c>false</c>.
        /// </returns>
        public bool IsVariableSet(string variableName)
        {
            float unused;
            // There is no reserved-name check here, so a reserved name simply returns false.
            return this.variables.TryGetValue(variableName, out unused);
        }

        /// <summary>
        /// Clones a new instance of a <see cref="VariableCollection"/> with same member values.
        /// </summary>
        /// <returns>
        /// A new instance of <see cref="VariableCollection"/> that has duplicate vlaues of this instance.
        /// </returns>
        internal VariableCollection Clone()
        {
            // A clone does not keep lastSessionTime because the private constructor drops it.
            return new VariableCollection(this.variables, this.totalTime, this.lastSessionTime);
        }

        /// <summary>
        /// Gets the total amount of time the player has played in this game
        /// as well as the previous game sessions. This number will be reset in
        /// new game if the player starts a new game over.
        /// </summary>
        /// <value>
        /// The total time the player has played, in seconds.
        /// </value>
        public float TotalTime
        {
            get { return this.totalTime; }
        }

        /// <summary>
        /// Gets the total amount of time the player has played in the current session.
        /// </summary>
        /// <value>
        /// The total time played in the current session, in seconds.
        /// </value>
        public float LastSessionTime
        {
            get { return this.lastSessionTime; }
        }

        /// <summary>
        /// Gets a save data containing the save data of the game variables.
        /// </summary>
        /// <returns>
        /// A <see cref="SaveDataNode"/> node containing the save data.
        /// </returns>
        internal SaveDataNode GetSaveData()
        {
            // Variables and both clocks share one flat attribute map. This is why the clock names
            // are reserved.
            SaveDataNode ret = new SaveDataNode(variablesNodeName);

            // saves the total time and last session time values into the database.
            ret.Attributes[totalTimeName] = totalTime.ToString(CultureInfo.InvariantCulture);
            // The invariant culture keeps the decimal separator stable, so saves read back the
            // same whatever the console locale.
            ret.Attributes[lastSessionTimeName] = lastSessionTime.ToString(CultureInfo.InvariantCulture);

            // saves the data about all the variables.
            foreach (var item in this.variables)
            {
                // Each value is the variable's time stamp in seconds, not a true or false flag.
                ret.Attributes[item.Key] = item.Value.ToString(CultureInfo.InvariantCulture);
            }

            return ret;
        }

        /// <summary>
        /// Loads values from the -given node.
        /// </summary>
        /// <param name="variablesNode">
        /// The node from which the values should be loaded.
        /// </param>
        /// <returns>
        /// A new <see cref="VariableCollection"/> holding the loaded values.
        /// </returns>
        internal static VariableCollection LoadFromSaveData(SaveDataNode variablesNode)
        {
            // Missing clock attributes default to zero.
            float totalTime = 0;
            float lastSessionTime = 0;
            Dictionary<string, float> vars = new Dictionary<string, float>();

            // go through the attributes to read the variables.
            foreach (KeyValuePair<string, string> item in variablesNode.Attributes)
            {
                if (item.Key == totalTimeName)
                {
                    // Parsing must use the same invariant culture as saving. A malformed value
                    // throws FormatException and stops the load.
                    totalTime = float.Parse(item.Value, CultureInfo.InvariantCulture);
                }
                else if (item.Key == lastSessionTimeName)
                {
                    lastSessionTime = float.Parse(item.Value, CultureInfo.InvariantCulture);
                }
                else
                {
                    // Any attribute other than the two clock names is read back as a variable.
                    vars[item.Key] = float.Parse(item.Value, CultureInfo.InvariantCulture);
                }
            }

            // The parsed lastSessionTime is passed in, but the constructor does not keep it.
            return new VariableCollection(vars, totalTime, lastSessionTime);
        }
    }
}
