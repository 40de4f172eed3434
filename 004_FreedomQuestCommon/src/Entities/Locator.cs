using Microsoft.Xna.Framework;
using Tools.GameTypes.GameScenes.Nodes;
using FreedomQuest.Common.SaveLoad;

namespace FreedomQuest.Common.Entities
{
	/// <summary>
	/// Represents a game entity without a graphical representation that is used for placement information.
	/// </summary>
	/// <remarks>
	/// This object doesn't inherit from RenderableGameObject or PhysicalGameObject, because they are settings while
	/// this object is defined by the editor.
	/// </remarks>
	public class Locator : GameEntity
	{
		#region Fields
		/// <summary>
		/// The attribute key must match in GetSaveData and LoadFromSavedData, or saved placements
		/// cannot be read back.
		/// </summary>
		private const string worldTransformationName = "WorldTransformation";
		private string name;
		private Matrix worldTransformation;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		/// <param name="locatorProperties">The locator properties.</param>
		internal Locator(LocatorNode locatorProperties)
		{
			// Entity ID, name and placement come from the editor node and stay fixed for the game.
			EntityId = locatorProperties.Id;
			name = locatorProperties.Name;
			worldTransformation = locatorProperties.Transformation;
		}

		/// <summary>
		/// Loads the state of the locator from the saved data.
		/// </summary>
		/// <param name="saveData">The saved data of the locator.</param>
		internal Locator(SaveDataNode saveData)
		{
			LoadFromSavedData(saveData);
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Gets the SaveDataNode that represents the current state of the locator.
		/// </summary>
		/// <returns>The SaveDataNode that represents the current state of the locator.</returns>
		public override SaveDataNode GetSaveData()
		{
			SaveDataNode node = base.GetSaveData();

			// Set the name.
			node.Name = name;

			// Set the World Transformation.
			node.Attributes[worldTransformationName] = SerializationHelper.ConvertToString(worldTransformation);

			return node;
		}

		/// <summary>
		/// Loads the state of the current object from the save data.
		/// </summary>
		/// <param name="saveData">The save data to restore the state of the current object from.</param>
		public override void LoadFromSavedData(SaveDataNode saveData)
		{
			base.LoadFromSavedData(saveData);

			// Set the name.
			name = saveData.Name;

			// Restore the World Transformation.
			worldTransformation = SerializationHelper.ParseMatrix(saveData.Attributes[worldTransformationName]);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the locator's name.
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
		}

		/// <summary>
		/// Gets the locator's placement.
		/// </summary>
		public Matrix WorldTransformation
		{
			get
			{
				return worldTransformation;
			}
		}
		#endregion
	}
}
