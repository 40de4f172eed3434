/*
 * Holds no state and has no behavior beyond an empty parameterless constructor, so creating an
 * instance has no effect.
 */
using FreedomQuest.Common.Scenes;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.Characters.AnimationManagement;
using SyroZo.ContentObjects.AnimationPipeline;
using Microsoft.Xna.Framework;
using SyroZo.Audio;
using Microsoft.Xna.Framework.Audio;

namespace FreedomQuest.Common.Characters
{
	public class CharacterFeetSoundManager
	{
        public CharacterFeetSoundManager()
		{

		}
	}
}
