using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyroZo.ContentObjects.AnimatedSpritePipeline
{
	/// <summary>
	/// A frame-by-frame sprite: the frames' places in the art, their trimming, and the timing.
	/// </summary>
	public class AnimatedSpriteData
	{
		Texture2D texture;

		/// <summary>
		/// Creates an empty sprite, to be filled from data.
		/// </summary>
		public AnimatedSpriteData()
		{
			Cropping = new List<Rectangle>();
			Glyphs = new List<Rectangle>();
		}

		/// <summary>
		/// Per frame, the trimmed frame's offset and size within the full frame.
		/// </summary>
		public List<Rectangle> Cropping { get; set; }

		/// <summary>
		/// Per frame, where it lies in the art.
		/// </summary>
		public List<Rectangle> Glyphs { get; set; }

		/// <summary>
		/// Frames per second.
		/// </summary>
		public double FrameRate { get; set; }

		/// <summary>
		/// Seconds the first frame shows before the playback starts.
		/// </summary>
		public double PauseTimeBeforePlayback { get; set; }

		/// <summary>
		/// Seconds nothing shows before the pause.
		/// </summary>
		public double TransparentTimeBeforePlayback { get; set; }

		/// <summary>
		/// The art of the frames: plain data carries none, so blank art covering them.
		/// </summary>
		[XmlIgnore]
		public Texture2D Texture
		{
			get { return texture ?? (texture = BlankTexture.Covering(Glyphs)); }
		}
	}
}
