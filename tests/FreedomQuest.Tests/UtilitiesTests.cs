/*
 * Unit tests for the SyroZo utility library, run on plain objects without a running game.
 * ConfigFile cases write to a unique temp file through SaveAndReload and check the copy read back
 * from disk. Other groups cover the event order of ItemCollection, Randomizer ranges, the dead
 * zone and ramp of SmoothPosition, noise weighting and seeding, bounding-box and ray geometry,
 * reading positions from a vertex layout, listing assets on disk, ThreadObject signalling and
 * Framerate counting. Graphics objects are built with a null device, and Framerate is given a new
 * Game.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.Utilities;
using SyroZo.Utilities.Configuration;
using SyroZo.Utilities.ContentManagement;
using SyroZo.Utilities.Core;
using SyroZo.Utilities.MultiThreading;
using SyroZo.Utilities.NoiseGeneration;
using Xunit;

namespace FreedomQuest.Tests
{
    public class UtilitiesTests
    {
        private static string TempPath()
        {
            // The "N" format gives 32 hex digits without hyphens, so every call names a fresh file
            // or folder and leftovers from earlier runs cannot collide.
            return Path.Combine(Path.GetTempPath(), "fq-tests-" + Guid.NewGuid().ToString("N"));
        }

        private static ConfigFile SaveAndReload(ConfigFile file)
        {
            // The result is a new ConfigFile built from the file, so assertions see what was
            // written to disk and not the in-memory object. The finally block deletes the file
            // even if saving or loading throws; File.Delete does not throw when the file is
            // missing.
            string path = TempPath();
            try
            {
                file.Save(path);
                return new ConfigFile(path);
            }
            finally
            {
                File.Delete(path);
            }
        }

        // ---- ConfigFile / SettingsGroup / Setting ----

        [Fact]
        public void ConfigFile_ScalarSettingsOfEveryGroup_ReadBack()
        {
            // Four AddSetting overloads are used (string, bool, int, float), each read back
            // through its typed getter.
            ConfigFile file = new ConfigFile();
            file.AddSettingsGroup("General");
            file.SettingGroups["General"].AddSetting("Culture", "en-US");
            file.SettingGroups["General"].AddSetting("Hints", true);
            file.AddSettingsGroup("Graphics");
            file.SettingGroups["Graphics"].AddSetting("Shadow", -2);
            file.SettingGroups["Graphics"].AddSetting("Brightness", 0.35f);

            ConfigFile read = SaveAndReload(file);

            Assert.Equal("en-US", read.SettingGroups["General"].Settings["Culture"].GetValueAsString());
            Assert.True(read.SettingGroups["General"].Settings["Hints"].GetValueAsBoolean());
            Assert.Equal(-2, read.SettingGroups["Graphics"].Settings["Shadow"].GetValueAsInt32());
            // The comparison is exact, so 0.35f must survive the trip through text with no
            // rounding.
            Assert.Equal(0.35f, read.SettingGroups["Graphics"].Settings["Brightness"].GetValueAsSingle());
        }

        [Fact]
        public void ConfigFile_Arrays_ReadBackItemByItem_WithAnEmptyStringKept()
        {
            ConfigFile file = new ConfigFile();
            file.AddSettingsGroup("Input");
            file.SettingGroups["Input"].AddSetting("Resolution", new int[] { 1280, 720 });
            // ControllerMappings writes an unset secondary key as an empty string.
            file.SettingGroups["Input"].AddSetting("Jump", "A", "");
            // An empty array must read back as empty and not fail to parse.
            file.SettingGroups["Input"].AddSetting("None", new int[0]);

            SettingsGroup read = SaveAndReload(file).SettingGroups["Input"];

            Assert.Equal(new[] { 1280, 720 }, read.Settings["Resolution"].GetValueAsInt32Array());
            // The empty second entry must survive the round trip and not be dropped.
            Assert.Equal(new[] { "A", "" }, read.Settings["Jump"].GetValueAsStringArray());
            Assert.Empty(read.Settings["None"].GetValueAsInt32Array());
        }

        [Fact]
        public void ConfigFile_SingleNumbers_DoNotDependOnTheCurrentCulture()
        {
            // CurrentCulture belongs to the thread, so the finally block restores it to keep later
            // tests on this thread unaffected.
            CultureInfo saved = CultureInfo.CurrentCulture;
            ConfigFile file = new ConfigFile();
            file.AddSettingsGroup("Graphics");
            try
            {
                // de-DE writes decimals with a comma. The setting is added after the switch, so
                // both formatting on add and parsing on reload happen under this culture.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                file.SettingGroups["Graphics"].AddSetting("Brightness", 1.5f);
                Assert.Equal(1.5f, SaveAndReload(file).SettingGroups["Graphics"].Settings["Brightness"].GetValueAsSingle());
            }
            finally
            {
                CultureInfo.CurrentCulture = saved;
            }
        }

        // ---- ItemCollection ----

        [Fact]
        public void ItemCollection_Add_RaisesItemAddedBeforeCollectionChanged()
        {
            ItemCollection<string> collection = new ItemCollection<string>();
            List<string> log = new List<string>();
            collection.ItemAdded += (s, e) => log.Add("added " + e.Item);
            collection.CollectionChanged += (s, e) => log.Add("changed");

            collection.Add("a");

            Assert.Equal(new[] { "added a", "changed" }, log);
        }

        [Fact]
        public void ItemCollection_RemoveOfAbsentItem_RaisesNothing()
        {
            // The initializer calls Add before the handlers are attached, so adding "a" is not
            // counted.
            ItemCollection<string> collection = new ItemCollection<string> { "a" };
            int events = 0;
            collection.ItemRemoved += (s, e) => events++;
            collection.CollectionChanged += (s, e) => events++;

            // Remove reports false, and neither event fires for an item that was never in the
            // collection.
            Assert.False(collection.Remove("b"));
            Assert.Equal(0, events);
        }

        [Fact]
        public void ItemCollection_RemoveAt_RaisesItemRemovedWithTheStoredItem()
        {
            ItemCollection<string> collection = new ItemCollection<string> { "a", "b" };
            string removed = null;
            collection.ItemRemoved += (s, e) => removed = e.Item;

            // The event carries the item that was stored at index 1 ("b"), not the index itself.
            collection.RemoveAt(1);

            Assert.Equal("b", removed);
        }

        [Fact]
        public void ItemCollection_Clear_RaisesItemRemovedPerItemButCollectionChangedOnce()
        {
            ItemCollection<int> collection = new ItemCollection<int> { 1, 2, 3 };
            List<int> removed = new List<int>();
            int changed = 0;
            collection.ItemRemoved += (s, e) => removed.Add(e.Item);
            collection.CollectionChanged += (s, e) => changed++;

            collection.Clear();

            // Clear removes from the last item to the first, raising ItemRemoved for each (3, 2,
            // 1) and CollectionChanged once at the end.
            Assert.Equal(new[] { 3, 2, 1 }, removed);
            Assert.Equal(1, changed);
        }

        [Fact]
        public void ItemCollection_ReplacingAnItem_RaisesOnlyCollectionChanged()
        {
            ItemCollection<int> collection = new ItemCollection<int> { 1 };
            int itemEvents = 0, changed = 0;
            collection.ItemAdded += (s, e) => itemEvents++;
            collection.ItemRemoved += (s, e) => itemEvents++;
            collection.CollectionChanged += (s, e) => changed++;

            // Setting through the indexer raises neither ItemRemoved for the old 1 nor ItemAdded
            // for the new 2, only CollectionChanged.
            collection[0] = 2;

            Assert.Equal(0, itemEvents);
            Assert.Equal(1, changed);
        }

        // ---- Randomizer ----

        [Fact]
        public void Randomizer_NextFloat_StaysInRangeAndRejectsInvertedRange()
        {
            for (int i = 0; i < 1000; i++)
            {
                float value = Randomizer.NextFloat(2f, 6f);
                // Assert.InRange is inclusive, so samples equal to 2 or 6 also pass; 1000 draws
                // test the range statistically.
                Assert.InRange(value, 2f, 6f);
            }
            // A minimum above the maximum is rejected and not swapped.
            Assert.Throws<ArgumentOutOfRangeException>(() => Randomizer.NextFloat(6f, 2f));
        }

        [Fact]
        public void Randomizer_RandomUnitVector3InCone_IsUnitAndWithinTheConeAngles()
        {
            // The cone axis is normalised to (1, 1, 0)/√2, so the dot product below is the cosine
            // of the angle.
            Vector3 direction = Vector3.Normalize(new Vector3(1, 1, 0));
            for (int i = 0; i < 500; i++)
            {
                // The test treats 0.2 and 0.5 as the smallest and largest angle, in radians,
                // between the result and the axis.
                Vector3 v = Randomizer.RandomUnitVector3(direction, 0.2f, 0.5f);
                Assert.Equal(1f, v.Length(), 3);
                // Clamp keeps a dot product that float error pushes just past ±1 from making Acos
                // return NaN.
                float angle = (float)Math.Acos(MathHelper.Clamp(Vector3.Dot(v, direction), -1f, 1f));
                Assert.InRange(angle, 0.2f - 1e-3f, 0.5f + 1e-3f);
            }
        }

        // ---- SmoothPosition ----

        private class Positioned : IPositioned3D
        {
            /// <summary>
            /// A bare IPositioned3D whose transform the test sets directly.
            /// </summary>
            public Matrix WorldTransformation { get; set; }
        }

        /// <summary>
        /// Reset runs while the target is at the origin, so the smoothed position starts at zero.
        /// The target then moves to x, and the first Update sees a gap of x.
        /// </summary>
        private static SmoothPosition SmoothAtOriginFollowing(Positioned target, float x)
        {
            target.WorldTransformation = Matrix.Identity;
            SmoothPosition smooth = new SmoothPosition(target);
            smooth.Reset();
            target.WorldTransformation = Matrix.CreateTranslation(x, 0, 0);
            return smooth;
        }

        [Fact]
        public void SmoothPosition_BeyondMaxDistance_JumpsToTheObject()
        {
            SmoothPosition smooth = SmoothAtOriginFollowing(new Positioned(), 0.5f);
            smooth.Update(0.1f);
            // A 0.5 gap is far beyond the 0.1 maximum distance, so one update lands on the object.
            Assert.Equal(0.5f, smooth.Position.X, 5);
        }

        [Fact]
        public void SmoothPosition_InsideDeadZone_HoldsStill()
        {
            SmoothPosition smooth = SmoothAtOriginFollowing(new Positioned(), 0.015f);
            smooth.Update(0.1f);
            // A 0.015 gap is inside the 0.02 dead zone, so the position stays exactly zero.
            Assert.Equal(0f, smooth.Position.X);
        }

        [Fact]
        public void SmoothPosition_BetweenDeadZoneAndMaxDistance_MovesARampedFractionOfTheGap()
        {
            // Defaults, gap 0.05: speed 0.5 * (0.05 - 0.02) / (0.1 - 0.02) = 0.1875, times
            // 0.05 / 0.3 gives a step of 0.03125 of the gap.
            SmoothPosition smooth = SmoothAtOriginFollowing(new Positioned(), 0.05f);
            smooth.Update(0.1f);
            Assert.Equal(0.05f * 0.03125f, smooth.Position.X, 6);
            // Velocity is the step divided by the elapsed time: 0.0015625 / 0.1 = 0.015625.
            Assert.Equal(0.05f * 0.03125f / 0.1f, smooth.ActualLinearVelocity.X, 5);
        }

        // ---- Noise ----

        private class PositionNoise : INoiseGenerator
        {
            /// <summary>
            /// Returning the input position unchanged lets the output show which positions and
            /// weights the generator combined.
            /// </summary>
            public Vector3 GetSample(Vector3 position) { return position; }
        }

        [Fact]
        public void AdvancedNoise_SumsOctavesAtDoubledPositionsWithPersistenceWeights()
        {
            AdvancedNoiseGenerator noise = new AdvancedNoiseGenerator(new PositionNoise());
            noise.Phase = new Vector3(1, 0, 0);
            noise.Frequency = 2;
            noise.Octaves = 3;
            noise.Persistence = 0.5f;
            noise.Amplitude = 1;

            // Position (1+1, 2, 3) * 2 = (4, 4, 6); weights 1, 0.5, 0.25 at scales 1, 2, 4 sum to 3.
            Vector3 sample = noise.GetSample(new Vector3(1, 2, 3));

            // X: 1·4 + 0.5·8 + 0.25·16 = 12, the same for Y; Z: 6 + 6 + 6 = 18, with an amplitude
            // of 1.
            Assert.Equal(new Vector3(12, 12, 18), sample);
        }

        [Fact]
        public void PerlinNoise_SameSeedRepeats_OtherSeedDiffers()
        {
            Vector3 point = new Vector3(0.3f, 1.7f, 2.45f);
            Vector3 a = new PerlinNoiseGenerator(1).GetSample(point);

            // A fresh generator with the same seed gives an equal sample. A different seed is
            // checked to differ at this one point only.
            Assert.Equal(a, new PerlinNoiseGenerator(1).GetSample(point));
            Assert.NotEqual(a, new PerlinNoiseGenerator(2).GetSample(point));
        }

        // ---- Geometry ----

        [Fact]
        public void BoundingBoxTransform_RotatedBox_IsTheEnclosingAxisAlignedBox()
        {
            BoundingBox box = new BoundingBox(new Vector3(0, 0, 0), new Vector3(2, 1, 1));
            // X is doubled, a quarter turn about Y sends +X to -Z and +Z to +X, then the box is
            // moved up by 10.
            Matrix transformation = Matrix.CreateScale(2, 1, 1) * Matrix.CreateRotationY(MathHelper.PiOver2) * Matrix.CreateTranslation(0, 10, 0);

            // Corners traced: x 0..2 scaled to 0..4 becomes z 0..-4, z 0..1 becomes x 0..1, and y
            // 0..1 lifted by 10 becomes 10..11. Four decimals of tolerance absorb float error in
            // the quarter-turn.
            BoundingBox moved = box.Transform(transformation);

            Assert.Equal(0f, moved.Min.X, 4); Assert.Equal(10f, moved.Min.Y, 4); Assert.Equal(-4f, moved.Min.Z, 4);
            Assert.Equal(1f, moved.Max.X, 4); Assert.Equal(11f, moved.Max.Y, 4); Assert.Equal(0f, moved.Max.Z, 4);
        }

        [Fact]
        public void BoundingBoxEdgeLineList_GivesTheTwelveEdges()
        {
            // The box is 2, 4 and 6 units long along X, Y and Z, which the length check below
            // relies on.
            BoundingBox box = new BoundingBox(new Vector3(-1, -2, -3), new Vector3(1, 2, 3));

            Vector3[] points = box.GetEdgeLineList();

            // 24 points make 12 start-end pairs, one per edge.
            Assert.Equal(24, points.Length);
            HashSet<string> edges = new HashSet<string>();
            for (int i = 0; i < 24; i += 2)
            {
                Vector3 d = points[i + 1] - points[i];
                // Each edge runs along exactly one axis over the box's full size.
                Assert.Equal(1, (d.X != 0 ? 1 : 0) + (d.Y != 0 ? 1 : 0) + (d.Z != 0 ? 1 : 0));
                // Corner points on the box's surface are expected to count as contained.
                Assert.Equal(ContainmentType.Contains, box.Contains(points[i]));
                Assert.True(Math.Abs(d.X) == 2 || Math.Abs(d.Y) == 4 || Math.Abs(d.Z) == 6);
                Vector3 a = points[i], b = points[i + 1];
                // Keying each edge by its min and max corner ignores the direction it was drawn,
                // so 12 distinct keys mean no edge repeats.
                edges.Add(string.Join(",", Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z),
                    Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z)));
            }
            Assert.Equal(12, edges.Count);
        }

        [Fact]
        public void BoundingBoxGrowToContain_FromAPointBox_StopsBeingEmpty()
        {
            BoundingBox box = new BoundingBox(new Vector3(1, 1, 1), new Vector3(1, 1, 1));
            // A box whose Min equals Max counts as empty.
            Assert.True(BoundingBoxExtension.IsEmpty(ref box));

            BoundingBoxExtension.GrowToContain(ref box, new Vector3(-1, 2, 1));

            // The Z extent is still zero after growing, so IsEmpty does not require size on every
            // axis.
            Assert.False(BoundingBoxExtension.IsEmpty(ref box));
            Assert.Equal(new Vector3(-1, 1, 1), box.Min);
            Assert.Equal(new Vector3(1, 2, 1), box.Max);
        }

        [Fact]
        public void ModelMeshExtension_ReadsPositionsThroughTheDeclaredLayout()
        {
            // Each vertex is a color (4 bytes) followed by a position (12 bytes).
            VertexElement[] layout =
            {
                new VertexElement(0, 0, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0),
                new VertexElement(0, 4, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0)
            };
            // Three vertices of 16 bytes are 12 floats. The leading 0 of each vertex fills the
            // 4-byte color slot, and the next three floats are its position.
            float[] data = { 0, 1, 2, 3, 0, -4, 5, 6, 0, 7, -8, 9 };
            VertexBuffer vertices = new VertexBuffer(null, data.Length * 4, BufferUsage.None);
            vertices.SetData(data);
            VertexDeclaration declaration = new VertexDeclaration(null, layout);
            // Both parts use a stride of 16, matching the layout. The face count of 3 asserted
            // below equals the parts' fifth arguments, 1 and 2, added together.
            ModelMesh mesh = new ModelMesh("m", null, vertices, null, new[]
            {
                new ModelMeshPart(0, 0, 3, 0, 1, 16, declaration, null),
                new ModelMeshPart(0, 0, 3, 3, 2, 16, declaration, null)
            });

            Assert.Equal(new[] { new Vector3(1, 2, 3), new Vector3(-4, 5, 6), new Vector3(7, -8, 9) }, mesh.GetMeshVertices());
            BoundingBox box = mesh.GetMeshBoundingBox();
            // The bounds are per axis over the three positions: x -4..7, y -8..5, z 3..9.
            Assert.Equal(new Vector3(-4, -8, 3), box.Min);
            Assert.Equal(new Vector3(7, 5, 9), box.Max);
            Assert.Equal(3, mesh.GetNumberOfFaces());
            // Vertex color comes from the Color element in the declaration; the layout has no
            // blend elements, and the mesh reports not skinned.
            Assert.True(mesh.HasVertexColor());
            Assert.False(mesh.IsSkinned());
        }

        [Fact]
        public void RectangleF_Intersects_OnlyWhenAreasOverlap()
        {
            RectangleF screen = new RectangleF(0, 0, 1280, 720);

            Assert.True(screen.Intersects(new RectangleF(1270, 700, 100, 100)));
            // This rectangle starts at x = 1280 and only touches the right edge, so shared edges
            // do not count as overlap; the next one touches the top edge the same way.
            Assert.False(screen.Intersects(new RectangleF(1280, 0, 100, 100)));
            Assert.False(screen.Intersects(new RectangleF(0, -50, 100, 50)));
        }

        [Fact]
        public void LimitedRay_MissesABoxBeyondItsEnd()
        {
            BoundingBox box = new BoundingBox(new Vector3(4, -1, -1), new Vector3(6, 1, 1));

            // The box starts at x = 4: a ray ending at x = 3 falls short, and one ending at x = 5
            // reaches inside.
            Assert.False(new LimitedRay(Vector3.Zero, new Vector3(3, 0, 0)).Intersects(box));
            Assert.True(new LimitedRay(Vector3.Zero, new Vector3(5, 0, 0)).Intersects(box));
        }

        // ---- Content and threads ----

        [Fact]
        public void DiskContentManager_FindsAssetFilesByNameWhateverTheirExtension()
        {
            string root = TempPath();
            try
            {
                Directory.CreateDirectory(Path.Combine(root, "UI", "Awards", "Old"));
                File.WriteAllText(Path.Combine(root, "UI", "Awards", "A1.xml"), "");
                File.WriteAllText(Path.Combine(root, "UI", "Awards", "A1.png"), "");
                File.WriteAllText(Path.Combine(root, "UI", "Awards", "A1-thumb.xml"), "");
                File.WriteAllText(Path.Combine(root, "UI", "Awards", "Old", "A0.xml"), "");
                DiskContentManager content = new DiskContentManager(new ContentManager(null, root));

                // Extensions are stripped, so A1.xml and A1.png give one name, and a subfolder
                // name is joined with a forward slash.
                Assert.Equal(new[] { "A1", "A1-thumb", "Old/A0" }, content.GetAssetNames("UI/Awards").ToArray());
                Assert.True(content.AssetFileExists("UI/Awards/A1"));
                Assert.False(content.AssetFileExists("UI/Awards/A2"));
                // A missing folder gives false and not an exception.
                Assert.False(content.AssetFileExists("UI/Missing/A1"));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        private class CountingThreadObject : ThreadObject
        {
            public int Runs;
            public CountingThreadObject() : base(0) { }
            /// <summary>
            /// Counts its runs so the test can check that the work finished before the signal.
            /// </summary>
            protected override void OnRun() { Runs++; }
        }

        [Fact]
        public void ThreadObject_SignalsOncePerRunAfterTheWorkIsDone()
        {
            CountingThreadObject worker = new CountingThreadObject();

            worker.Run();
            // Waits up to five seconds for the run to end; by then the count must already show the
            // work done.
            Assert.True(worker.RunEndedWaitHandle.WaitOne(5000));
            Assert.Equal(1, worker.Runs);
            // The successful wait consumed the signal, and no second one comes, so each run
            // signals once.
            Assert.False(worker.RunEndedWaitHandle.WaitOne(50));

            worker.Run();
            Assert.True(worker.RunEndedWaitHandle.WaitOne(5000));
            Assert.Equal(2, worker.Runs);
        }

        [Fact]
        public void Framerate_CountsDrawnFramesNotUpdates()
        {
            // A fixed step with slow drawing: two updates for each drawn frame, for over a second.
            Framerate framerate = new Framerate(new Game());
            Stopwatch watch = Stopwatch.StartNew();
            framerate.Update(null);
            int drawn = 0;
            // The loop runs until the framerate first reports a value, or gives up after three
            // seconds.
            while (framerate.CurrentFramerate == 0 && watch.Elapsed.TotalSeconds < 3)
            {
                framerate.Draw(null);
                drawn++;
                // The 20 ms sleep caps drawing below 50 frames a second, while two updates run per
                // drawn frame.
                Thread.Sleep(20);
                framerate.Update(null);
                framerate.Update(null);
            }

            // The result must be within 20% of the frames drawn per second; counting updates would
            // give about twice that.
            Assert.InRange(framerate.CurrentFramerate, drawn / watch.Elapsed.TotalSeconds * 0.8, drawn / watch.Elapsed.TotalSeconds * 1.2);
        }
    }
}
