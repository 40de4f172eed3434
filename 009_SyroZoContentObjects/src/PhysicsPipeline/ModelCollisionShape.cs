using System;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using SyroZo.Physics.CollisionShapes;

namespace SyroZo.ContentObjects.PhysicsPipeline
{
	/// <summary>
	/// The collision shape the content processor puts in a mesh's tag. Read from the model's data
	/// as a box of spheres: &lt;ModelCollisionShape&gt;&lt;Box X=".." Y=".." Z=".." /&gt;&lt;/ModelCollisionShape&gt;,
	/// the half extents of the box.
	/// </summary>
	public class ModelCollisionShape : IXmlSerializable
	{
		/// <summary>
		/// The shape; users clone it for each body.
		/// </summary>
		public CollisionShape CollisionShape { get; set; }

		XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		void IXmlSerializable.ReadXml(XmlReader reader)
		{
			reader.ReadStartElement();
			reader.MoveToContent();
			Vector3 halfExtents = new Vector3(
				float.Parse(reader.GetAttribute("X"), CultureInfo.InvariantCulture),
				float.Parse(reader.GetAttribute("Y"), CultureInfo.InvariantCulture),
				float.Parse(reader.GetAttribute("Z"), CultureInfo.InvariantCulture));
			CollisionShape = new EstimatedBoxShape(halfExtents);
			reader.Skip();
			reader.ReadEndElement();
		}

		void IXmlSerializable.WriteXml(XmlWriter writer)
		{
			throw new NotSupportedException("Collision shapes are written by the content processor.");
		}
	}
}
