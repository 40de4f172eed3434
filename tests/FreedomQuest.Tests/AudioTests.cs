/*
 * Checks the audio helpers against fixed numbers. GetPacketSize should give the buffer length in
 * whole sectors, rounded up, for each storage type, and should throw ArgumentException for any
 * other value. Play3DCue should return null for an emitter with a NaN or very large component, and
 * a cue for an emitter at rest at the origin.
 */
using System;
using Microsoft.Xna.Framework;
using SyroZo.Audio;
using Xunit;

namespace FreedomQuest.Tests
{
    public class AudioTests
    {
        [Theory]
        // 0.25 s of 44100 Hz 16-bit is 22050 bytes: 43.07 sectors of 512 round up to 44,
        // 10.77 sectors of 2048 round up to 11.
        [InlineData(StorageType.Hdd, 44)]
        [InlineData(StorageType.Dvd, 11)]
        public void PackSize_IsTheBufferInWholeSectorsRoundedUp(StorageType storage, short packets)
        {
            Assert.Equal(packets, PackSizeCalculator.GetPacketSize(storage, 0.25f));
        }

        [Fact]
        public void PackSize_UnknownStorageType_Throws()
        {
            Assert.Throws<ArgumentException>(() => PackSizeCalculator.GetPacketSize((StorageType)7, 0.25f));
        }

        /// <summary>
        /// Minimal emitter. Position and Velocity stay Vector3.Zero unless set, so only the
        /// component a case sets is unusual.
        /// </summary>
        private class Emitter : IAudioEmitter
        {
            public Vector3 Position { get; set; }
            public Vector3 Forward { get; set; }
            public Vector3 Up { get; set; }
            public Vector3 Velocity { get; set; }
        }

        [Fact]
        public void Play3DCue_EmitterWithNaNOrFarComponent_PlaysNothing()
        {
            AudioManager audio = new AudioManager("Audio.xgs", new string[0], new string[0], "Sounds.xsb");
            Emitter valid = new Emitter { Forward = Vector3.Forward, Up = Vector3.Up };

            Assert.Null(audio.Play3DCue("Step", new Emitter { Position = new Vector3(float.NaN, 0, 0), Forward = Vector3.Forward, Up = Vector3.Up }));
            // Only the Y velocity is out of range here (10001), and the position is the origin.
            Assert.Null(audio.Play3DCue("Step", new Emitter { Forward = Vector3.Forward, Up = Vector3.Up, Velocity = new Vector3(0, 10001, 0) }));
            // The valid emitter does give a cue, so the two nulls above come from the bad
            // components, not from the cue name or the manager.
            Assert.NotNull(audio.Play3DCue("Step", valid));
        }
    }
}
