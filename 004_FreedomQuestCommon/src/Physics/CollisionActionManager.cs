using System;
using System.Collections.Generic;
using System.Linq;
using SyroZo.Physics;
using System.Xml.Serialization;

namespace FreedomQuest.Common.Physics
{
  /// <summary>
  /// Collision action manager, it stores the database for collision actions.
  /// </summary>
  public class CollisionActionManager
  {
    #region Fields


    private Dictionary<MaterialIdKey, ICollisionAction> materialCollisionActions =
      new Dictionary<MaterialIdKey, ICollisionAction>();
    private Dictionary<RigidBody, ICollisionAction> rigidBodyCollisionActions =
      new Dictionary<RigidBody, ICollisionAction>();
    #endregion

    #region Methods

    /// <summary>
    /// Update method, it gets the contacts and runs all actions that this contact has
    /// to execute.
    /// </summary>
    /// <param name="contacts"></param>
    internal void Update(List<ExtendedContactData> contacts)
    {
      foreach (ExtendedContactData contact in contacts)
      {
        // For each contact the material action runs first, then any per-body actions, so a single
        // contact can trigger several actions.
        RunMaterialAction(contact);
        RunRigidBodyAction(contact);
      }
    }

    /// <summary>
    /// Sets the collision action Between two materials.
    /// </summary>
    /// <param name="materialId1">material 1</param>
    /// <param name="materialId2">material 2</param>
    /// <param name="action">'ICollisionAction' object</param>
    public void SetMaterialCollisionAction(string materialId1, string materialId2, ICollisionAction action)
    {
      MaterialIdKey key = new MaterialIdKey(materialId1, materialId2);
      // Setting the same material pair again replaces the previous action; the pair is matched in
      // either order and ignoring case.
      materialCollisionActions[key] = action;
    }

    /// <summary>
    /// Sets collision action of a rigid body.
    /// </summary>
    /// <param name="rigidbody">RigidBody which will have Collision</param>
    /// <param name="action">'ICollisionAction' object</param>
    public void SetRigidBodyCollisionAction(RigidBody rigidbody, ICollisionAction action)
    {
      if (rigidbody == null)
      {
        throw new ArgumentNullException("rigidbody");
      }

      if (action == null)
      {
        throw new ArgumentNullException("action");
      }

      // At most one action is kept for each body; setting it again replaces it.
      rigidBodyCollisionActions[rigidbody] = action;
    }

    /// <summary>
    /// Remove all rigid body collision actions
    /// </summary>
    public void ClearRigidBodyCollisionActions()
    {
      rigidBodyCollisionActions.Clear();
    }

    /// <summary>
    /// Reunning material action
    /// </summary>
    /// <param name="contact"></param>
    private void RunMaterialAction(ExtendedContactData contact)
    {
      //Sanity test.
      if (contact.MaterialIds[0] == null || contact.MaterialIds[1] == null) return;

      //Create temporary MaterialIdKey
      MaterialIdKey tempKey = new MaterialIdKey(contact.MaterialIds[0], contact.MaterialIds[1]);

      //Get Action for that material.
      ICollisionAction tmpValue = null;
      materialCollisionActions.TryGetValue(tempKey, out tmpValue);

      //Run Action
      if (tmpValue != null)
      {
        tmpValue.Run(contact);
      }
    }

    /// <summary>
    /// Runs rigidbody action
    /// </summary>
    /// <param name="contact"></param>
    private void RunRigidBodyAction(ExtendedContactData contact)
    {
      // Each body in the contact runs its own action, so a contact between two registered bodies
      // runs two actions.
      foreach (RigidBody rigidBody in contact.RigidBodies)
      {
        if (rigidBody != null)
        {
          ICollisionAction action = null;
          if (rigidBodyCollisionActions.TryGetValue(rigidBody, out action))
          {
            if (action != null)
            {
              action.Run(contact);
            }
          }
        }
      }
    }
    #endregion
  }

  /// <summary>
  /// Material Keys for CollisionActions
  /// </summary>
  class MaterialIdKey
  {
    #region Fieds
    private string materialId1;
    private string materialId2;

    private ContactType collisionType;
    #endregion

    #region Constructors

    /// <summary>
    /// Initializes with material names
    /// </summary>
    /// <param name="materialId1"></param>
    /// <param name="materialId2"></param>
    public MaterialIdKey(string materialId1, string materialId2)
    {
      // Upper-casing and then sorting the pair makes ("wood","Metal") and ("METAL","wood") equal
      // keys.
      this.materialId1 = materialId1.ToUpper();
      this.materialId2 = materialId2.ToUpper();

      SwapeIdsIfNeeded();
    }

    /// <summary>
    /// Initializes with material names and collision type
    /// </summary>
    /// <param name="materialId1"></param>
    /// <param name="materialId2"></param>
    /// <param name="collisionType"></param>
    public MaterialIdKey(string materialId1, string materialId2, ContactType collisionType)
    {
      this.materialId1 = materialId1.ToUpper();
      this.materialId2 = materialId2.ToUpper();
      this.collisionType = collisionType;

      SwapeIdsIfNeeded();
    }
    #endregion

    #region Peroperties

    /// <summary>
    /// Material1
    /// </summary>
    public string MaterialId1
    {
      get { return materialId1; }
    }

    /// <summary>
    /// Material2
    /// </summary>
    public string MaterialId2
    {
      get { return materialId2; }
    }

    /// <summary>
    /// Collision Type 
    /// </summary>
    public ContactType CollisionType
    {
      get { return collisionType; }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Override the default GetHashCode method
    /// </summary>
    /// <returns> XOR of all the three variables </returns>
    public override int GetHashCode()
    {
      // XOR of the two IDs does not depend on their order, but ordering the pair first is still
      // needed for Equals to match.
      return this.materialId1.GetHashCode()
        ^ this.materialId2.GetHashCode()
        ^ this.collisionType.GetHashCode();
    }

    /// <summary>
    /// Overrides default Equals method
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public override bool Equals(object obj)
    {
      MaterialIdKey other = obj as MaterialIdKey;

      //Null  test.
      if (other == null)
        return false;

      if ((this.materialId1 == other.materialId1) &&
        (this.materialId2 == other.materialId2) &&
        (this.collisionType == other.collisionType))
        return true;

      return false;
    }

    /// <summary>
    /// Swaps if needed got MaterialIdKey
    /// </summary>
    private void SwapeIdsIfNeeded()
    {
      // After the swap, materialId1 is never greater than materialId2 in a case-insensitive
      // compare, giving one stored order for each pair.
      if (string.Compare(materialId1, materialId2, true) > 0)
      {
        string tmp = materialId1;
        materialId1 = materialId2;
        materialId2 = tmp;
      }
    }
    #endregion
  }

  /// <summary>
  /// Represents a data structure of collision materials  
  /// between which actions can be defined and later
  /// used in other physics objects.
  /// </summary>
  /// <typeparam name="T">Type of the object</typeparam>
  public class CollisionMaterialGraph<T>
  {
    #region Fields


    private Dictionary<MaterialIdKey, T> graph = new Dictionary<MaterialIdKey, T>();
    private List<string> materialIds = new List<string>();
    #endregion

    #region Methods

    /// <summary>
    /// Registers an object for which the collision actions can be defined
    /// between two material. 
    /// Usually objects are Collision actions but could be anything.
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="materialId1"></param>
    /// <param name="materialId2"></param>
    /// <param name="collisionType"></param>
    public void RegisterObject(T obj, string materialId1, string materialId2, ContactType collisionType)
    {
      MaterialIdKey key = new MaterialIdKey(materialId1, materialId2, collisionType);
      // The same pair and contact type registered again replaces the previous object.
      graph[key] = obj;
      // check if material ids are registered already?
      if (!materialIds.Contains(materialId1))
      {
        materialIds.Add(materialId1);
      }

      if (!materialIds.Contains(materialId2))
      {
        materialIds.Add(materialId2);
      }
    }

    /// <summary>
    /// Gets the object from certain permutation of materials.
    /// </summary>
    /// <param name="materialId1"></param>
    /// <param name="materialId2"></param>
    /// <param name="collisionType"></param>
    /// <returns></returns>
    public T GetObject(string materialId1, string materialId2, ContactType collisionType)
    {
      MaterialIdKey key = new MaterialIdKey(materialId1, materialId2, collisionType);
      T value;
      // An unknown combination returns default(T), which is null for reference types.
      graph.TryGetValue(key, out value);
      return value;
    }

    /// <summary>
    /// Gets list of registered material ids.
    /// </summary>
    public IEnumerable<string> MaterialIds
    {
      get
      {
        return materialIds;
      }
    }
    #endregion
  }
}
