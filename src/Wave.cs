/*
 * Defines the ant waves. Each wave is a list of bursts plus a repeat count, and each burst is a
 * number of ants of one level spawned at a fixed interval. Waves 1 to 50 come from a fixed table
 * built on first use. getWave generates later waves from the wave number, with a single level-10
 * ant every 25 waves past 50. Every construction of a Wave takes the next value of a shared static
 * counter as its waveNum.
 */
using System.Collections.Generic;
using UnityEngine;

public class Wave
{
    /// <summary>
    /// Stays null until the Waves property is first read.
    /// </summary>
    private static Wave[] waves = null;
    /// <summary>
    /// Shared by all Wave constructions, including those getWave makes for waves past 50. A
    /// generated wave's waveNum is therefore the next counter value, not the requested wave number.
    /// </summary>
    public static int lastWaveNum = 0;
    public int waveNum;
    public AntBurst[] bursts;
    /// <summary>
    /// The repeat count passed to the constructor; 1 unless one is given.
    /// </summary>
    public int repeatSelf = 1;

    public Wave(AntBurst[] bursts, int repeatSelf = 1) {
        this.bursts = bursts;
        // Pre-increment: with the counter at 0, the first wave built gets waveNum 1.
        this.waveNum = ++Wave.lastWaveNum;
        this.repeatSelf = repeatSelf;
    }

    /// <summary>
    /// One group of identical ants: count ants of level antLevel, spaced interval apart.
    /// </summary>
    public class AntBurst {
        public float interval = 0.3f;
        public int antLevel;
        public int count;
        public AntBurst(int antLevel, int count, float interval = 0.3f) {
            this.interval = interval;
            this.antLevel = antLevel;
            this.count = count;
        }
        /// <summary>
        /// Total spawn time, e.g. 20 ants at 0.3 gives 6.
        /// </summary>
        public float duration {
            get {
                return interval * count;
            }
        }
    }
    /// <summary>
    /// Builds the 50-wave table lazily on first access and returns the same array after that.
    /// Entries are 1-based by their comments, so entry n sits at index n - 1.
    /// </summary>
    private static Wave[] Waves {
        get {
            if (waves == null) {
                // Each entry lists its bursts and, where given, a repeat count. For example, wave
                // 9 is one level-2 ant and three level-1 ants, repeated 10 times.
                waves = new Wave[]{
                    // 1
                    new Wave(new AntBurst[]{new AntBurst(1, 20, 0.3f)}),
                    // 2
                    new Wave(new AntBurst[]{new AntBurst(1, 35, 0.3f)}),
                    // 3
                    new Wave(new AntBurst[]{new AntBurst(1, 40, 0.15f)}),
                    // 4
                    new Wave(new AntBurst[]{new AntBurst(1, 80, 0.01f)}),
                    // 5
                    new Wave(new AntBurst[]{new AntBurst(2, 6, 0.4f)}),
                    // 6
                    new Wave(new AntBurst[]{new AntBurst(2, 11, 0.4f)}),
                    // 7
                    new Wave(new AntBurst[]{new AntBurst(2, 18)}),
                    // 8
                    new Wave(new AntBurst[]{new AntBurst(2, 8, 0.4f), new AntBurst(1, 22)}),
                    // 9
                    new Wave(new AntBurst[]{new AntBurst(2, 1, 0.4f), new AntBurst(1, 3)}, 10),
                    // 10
                    new Wave(new AntBurst[]{new AntBurst(5, 3, 1)}),
                    // 11
                    new Wave(new AntBurst[]{new AntBurst(5, 1, 1), new AntBurst(2, 12, 0.1f)}, 2),
                    // 12
                    new Wave(new AntBurst[]{new AntBurst(2, 40, 0.1f), new AntBurst(2, 6, 0.8f)}, 2),
                    // 13
                    new Wave(new AntBurst[]{new AntBurst(5, 5, 0.9f)}),
                    // 14
                    new Wave(new AntBurst[]{new AntBurst(5, 5, 0.9f), new AntBurst(2, 6, 0.8f)}),
                    // 15
                    new Wave(new AntBurst[]{new AntBurst(5, 3, 1.2f), new AntBurst(2, 3, 0.8f)}, 3),
                    // 16
                    new Wave(new AntBurst[]{new AntBurst(5, 11, 1.2f)}),
                    // 17
                    new Wave(new AntBurst[]{new AntBurst(6, 1, 0.1f), new AntBurst(1, 8, 0.02f)}, 10),
                    // 18
                    new Wave(new AntBurst[]{new AntBurst(5, 4, 0.1f), new AntBurst(6, 2, 0.5f)}, 3),
                    // 19
                    new Wave(new AntBurst[]{new AntBurst(5, 6, 0.12f), new AntBurst(2, 10)}, 3),
                    // 20
                    new Wave(new AntBurst[]{new AntBurst(5, 6, 0.12f), new AntBurst(6, 2, 0.5f)}, 3),

                    // 21
                    new Wave(new AntBurst[]{new AntBurst(3, 1, 0.1f)}),
                    // 22
                    new Wave(new AntBurst[]{new AntBurst(3, 1), new AntBurst(2, 1, 10), new AntBurst(2, 10, 0.02f)}),
                    // 23
                    new Wave(new AntBurst[]{new AntBurst(6, 8, 0.15f), new AntBurst(2, 25, 0.02f)}, 5),
                    // 24
                    new Wave(new AntBurst[]{new AntBurst(5, 8, 0.8f), new AntBurst(6, 1, 0.02f)}, 3),
                    // 25
                    new Wave(new AntBurst[]{new AntBurst(6, 2, 0.01f), new AntBurst(2, 25, 0.02f)}, 5),
                    // 26
                    new Wave(new AntBurst[]{new AntBurst(3, 1), new AntBurst(5, 2, 3)}, 2),
                    // 27
                    new Wave(new AntBurst[]{new AntBurst(3, 1, 0.5f), new AntBurst(5, 5, 3)}, 2),
                    // 28
                    new Wave(new AntBurst[]{new AntBurst(3, 1, 0.5f), new AntBurst(5, 9, 3)}, 2),
                    // 29
                    new Wave(new AntBurst[]{new AntBurst(3, 2, 5)}),
                    // 30
                    new Wave(new AntBurst[]{new AntBurst(3, 2, 1)}),
                    // 31
                    new Wave(new AntBurst[]{new AntBurst(6, 8, 0.15f), new AntBurst(2, 25, 0.02f)}, 12),
                    // 32
                    new Wave(new AntBurst[]{new AntBurst(3, 3, 5)}),
                    // 33
                    new Wave(new AntBurst[]{new AntBurst(3, 3, 1), new AntBurst(5, 12, 1)}),
                    // 34
                    new Wave(new AntBurst[]{new AntBurst(3, 4, 5)}, 1),
                    // 35
                    new Wave(new AntBurst[]{new AntBurst(3, 4, 4), new AntBurst(6, 5, 1)}, 1),
                    // 36
                    new Wave(new AntBurst[]{new AntBurst(3, 4, 3), new AntBurst(5, 12, 1)}, 1),
                    // 37
                    new Wave(new AntBurst[]{new AntBurst(3, 5, 10)}, 1),
                    // 38
                    new Wave(new AntBurst[]{new AntBurst(3, 6, 8)}, 1),
                    // 39
                    new Wave(new AntBurst[]{
                        new AntBurst(6, 12, 0.15f),
                        new AntBurst(2, 25, 0.02f)
                    }, 20),
                    // 40
                    new Wave(new AntBurst[]{new AntBurst(4, 1, 3)}, 1),
                    // 41
                    new Wave(new AntBurst[]{new AntBurst(4, 1, 15), new AntBurst(5, 8, 0.1f)}, 1),
                    // 42
                    new Wave(new AntBurst[]{
                        new AntBurst(6, 12, 0.15f),
                        new AntBurst(2, 25, 0.02f)
                    }, 20),
                    // 43
                    new Wave(new AntBurst[]{new AntBurst(4, 2, 18)}),
                    // 44
                    new Wave(new AntBurst[]{new AntBurst(3, 12, 5)}),
                    // 45
                    new Wave(new AntBurst[]{new AntBurst(3, 1, 1), new AntBurst(5, 24, 0.2f), new AntBurst(4, 1, 5)}, 2),
                    // 46
                    new Wave(new AntBurst[]{new AntBurst(6, 4, 0.01f), new AntBurst(5, 12, 0.03f)}, 25),
                    // 47
                    new Wave(new AntBurst[]{new AntBurst(4, 3, 5)}, 1),
                    // 48
                    new Wave(new AntBurst[]{new AntBurst(4, 3, 2)}),
                    // 49
                    new Wave(new AntBurst[]{new AntBurst(4, 4, 10)}),
                    // 50
                    new Wave(new AntBurst[]{new AntBurst(10, 1, 1)}),
                };
            }
            return waves;
        }
    }

    /// <summary>
    /// wave is 1-based. For waves 1 to 50 it returns the shared table entry, so callers get the
    /// same object each time. A value below 1 indexes outside the array.
    /// </summary>
    public static Wave getWave(int wave) {
        if (wave <= Waves.Length) {
            return Waves[wave - 1];
        }
        int waveSkip = wave - 50;
        // The repeat count rises by one every seven waves past 50, e.g. 1 for waves 51 to 56 and 2
        // from wave 57.
        int repeat = waveSkip / 7 + 1;

        List<AntBurst> burstList = new List<AntBurst>();
        // Every 25th wave past 50, such as 75 and 100, is a single level-10 ant with no repeats.
        if (waveSkip % 25 == 0) {
            repeat = 1;
            burstList.Add(new AntBurst(10, 1, 0.1f));
        } else {
            // Even waves add 3 × waveSkip level-5 ants, every wave adds waveSkip / 2 + 1 level-4
            // ants, and multiples of 3 add waveSkip / 3 + 1 level-3 ants. For wave 60: waveSkip is
            // 10, repeat is 2, and the bursts are 30 level-5, 6 level-4 and 4 level-3 ants.
            if (wave % 2 == 0) {
                burstList.Add(new AntBurst(5, 3 * waveSkip, 0.5f));
            }
            burstList.Add(new AntBurst(4, waveSkip / 2 + 1, 3));
            if (wave % 3 == 0) {
                burstList.Add(new AntBurst(3, waveSkip / 3 + 1, 3));
            }
        }

        // A new Wave is made on every call, which also advances lastWaveNum.
        return new Wave(burstList.ToArray(), repeat);
    }
}
