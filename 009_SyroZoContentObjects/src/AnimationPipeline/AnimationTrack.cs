using System.Xml.Serialization;

namespace SyroZo.ContentObjects.AnimationPipeline
{
	/// <summary>
	/// The keyframes of one bone, as an AnimationInfo stores them in XML.
	/// </summary>
	public class AnimationTrack
	{
		/// <summary>
		/// The name of the bone.
		/// </summary>
		[XmlAttribute]
		public string Bone { get; set; }

		/// <summary>
		/// The keyframes of the bone, in time order.
		/// </summary>
		[XmlElement("Keyframe")]
		public Keyframe[] Keyframes { get; set; }
	}
}
