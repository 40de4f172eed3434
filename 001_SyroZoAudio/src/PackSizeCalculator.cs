/*
 * Works out how many packets a streaming wave bank uses for a given length of audio, from 44100
 * samples per second at 16 bits and a per-storage divisor. For Hdd and 0.25 s: 88200 bytes per
 * second × 0.25 = 22050 bytes, ÷ 512 = 43.07, rounded up to 44.
 */
#region Using
using System;
#endregion

namespace SyroZo.Audio
{
  internal class PackSizeCalculator
  {
    public static short GetPacketSize(StorageType storageType, float bufferLengthInSeconds)
    {
      int numSectorsForStreaming = GetSectorSize(storageType);
      int numBytesPerSec = GetWaveSizeInSecond(44100, 16);
      int numBytes = (int)Math.Ceiling(numBytesPerSec * bufferLengthInSeconds);
      short numPackets = (short)Math.Ceiling((double)numBytes / (double)numSectorsForStreaming);
      return numPackets;
    }

    static int GetWaveSizeInSecond(int samplesPerSecond, int bitsPerSamples)
    {
      // Integer division turns 16 bits into 2 bytes per sample; no channel count enters.
      return samplesPerSecond * (bitsPerSamples / 8);
    }

    static int GetSectorSize(StorageType storageType)
    {
      int numSectorsForStreaming = 0;
      switch (storageType)
      {
        case StorageType.Hdd:
          numSectorsForStreaming = 512;
          break;
        case StorageType.Dvd:
          numSectorsForStreaming = 2048;
          break;
        default:
          throw new ArgumentException("Invalid storage type: " + storageType);
      }
      return numSectorsForStreaming;
    }
  }
}
