using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace SyroZo.ContentObjects.AnimationPipeline
{
	/// <summary>
	/// The animation clips of a model, by name and in their order.
	/// </summary>
	public class AnimationInfoCollection : IEnumerable<KeyValuePair<string, AnimationInfo>>
	{
		/// <summary>
		/// The key of the model tag entry that holds the clips.
		/// </summary>
		const string tagKey = "Animations";

		List<AnimationInfo> animations = new List<AnimationInfo>();
		Dictionary<string, AnimationInfo> animationsByName = new Dictionary<string, AnimationInfo>();

		/// <summary>
		/// Reads the clips the content processor put in the model's tag (a dictionary whose
		/// "Animations" entry lists AnimationInfo objects). A model without them has none.
		/// </summary>
		public static AnimationInfoCollection FromModel(Model model)
		{
			AnimationInfoCollection collection = new AnimationInfoCollection();
			Dictionary<string, object> tag = model.Tag as Dictionary<string, object>;
			object animations;
			if (tag != null && tag.TryGetValue(tagKey, out animations))
			{
				foreach (AnimationInfo animation in (IEnumerable<AnimationInfo>)animations)
				{
					collection.animations.Add(animation);
					collection.animationsByName.Add(animation.Name, animation);
				}
			}
			return collection;
		}

		/// <summary>
		/// The number of clips.
		/// </summary>
		public int Count
		{
			get { return animations.Count; }
		}

		/// <summary>
		/// The clip at an index.
		/// </summary>
		public AnimationInfo this[int index]
		{
			get { return animations[index]; }
		}

		/// <summary>
		/// The clip of a name; throws KeyNotFoundException if there is none.
		/// </summary>
		public AnimationInfo this[string name]
		{
			get { return animationsByName[name]; }
		}

		/// <summary>
		/// Whether there is a clip of this name.
		/// </summary>
		public bool ContainsKey(string name)
		{
			return animationsByName.ContainsKey(name);
		}

		/// <summary>
		/// The clips with their names, in order.
		/// </summary>
		public IEnumerator<KeyValuePair<string, AnimationInfo>> GetEnumerator()
		{
			foreach (AnimationInfo animation in animations)
			{
				yield return new KeyValuePair<string, AnimationInfo>(animation.Name, animation);
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
