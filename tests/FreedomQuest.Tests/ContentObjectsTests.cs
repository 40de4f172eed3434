/*
 * Exercises the animation, font and text-parsing content objects. The animation tests share one
 * model built by ArmWithClip. That model has a single bone and a one-second clip that moves it
 * from x = 0 to x = 10, so each expected translation is a simple fraction of 10. The controllers
 * are advanced by Update, and a bone pose reads whichever controller is assigned to it. The font
 * test writes a small XML font to a temporary folder and loads it through ContentManager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.ContentObjects.AnimationPipeline;
using SyroZo.ContentObjects.FontPipeline;
using SyroZo.ContentObjects.SymbolFontPipeline;
using SyroZo.Utilities.Core;
using Xunit;

namespace FreedomQuest.Tests
{
    public class ContentObjectsTests
    {
        // A model with one bone, "Arm", whose clip (from the model tag) moves it from x = 0 at 0 s
        // to x = 10 at 1 s.
        private static BonePose ArmWithClip(out AnimationInfo clip)
        {
            // The bone has no parent and an identity transform, and the model has no meshes, so
            // the clip alone moves the bone.
            Model model = new Model(new[] { new ModelBone("Arm", null, Matrix.Identity) }, new ModelMesh[0]);
            // Filled through the setters, as the XML reader fills it.
            AnimationInfo move = new AnimationInfo
            {
                Name = "Move",
                Duration = TimeSpan.FromSeconds(1),
                TrackList = new[]
                {
                    new AnimationTrack
                    {
                        // The track names the bone it drives, so it must match the model's bone
                        // name.
                        Bone = "Arm",
                        Keyframes = new[]
                        {
                            new Keyframe { Time = TimeSpan.Zero, Transform = Matrix.Identity },
                            new Keyframe { Time = TimeSpan.FromSeconds(1), Transform = Matrix.CreateTranslation(10, 0, 0) },
                        },
                    },
                },
            };
            // The clips go in the tag under the "Animations" key, where FromModel reads them and
            // indexes them by name.
            model.Tag = new Dictionary<string, object> { { "Animations", new[] { move } } };
            clip = AnimationInfoCollection.FromModel(model)["Move"];
            return BonePoseCollection.FromModelBoneCollection(model.Bones)["Arm"];
        }

        [Fact]
        public void LoopingAnimationWrapsAroundAndRaisesAnimationEnded()
        {
            AnimationInfo clip;
            ArmWithClip(out clip);
            AnimationController controller = new AnimationController(clip);
            int ended = 0;
            controller.AnimationEnded += (sender, e) => ended++;

            // Half the clip has passed, before its end, so AnimationEnded is not raised yet.
            controller.Update(0.5f);
            Assert.Equal(0.5f, controller.ElapsedTimeInSeconds, 3);
            Assert.Equal(0, ended);

            // 0.5 + 0.75 = 1.25 s, past the 1 s clip. A looping controller wraps to 1.25 - 1 =
            // 0.25 and raises AnimationEnded once.
            controller.Update(0.75f);
            Assert.Equal(0.25f, controller.ElapsedTimeInSeconds, 3);
            Assert.Equal(1, ended);
        }

        [Fact]
        public void AnimationThatDoesNotLoopStopsAtItsEnd()
        {
            AnimationInfo clip;
            ArmWithClip(out clip);
            AnimationController controller = new AnimationController(clip);
            controller.IsLooping = false;
            controller.SpeedFactor = 2;

            // At double speed, 0.75 s of update is 1.5 s of clip time. Without looping it stops at
            // the clip's 1 s length.
            controller.Update(0.75f);

            Assert.Equal(1f, controller.ElapsedTimeInSeconds, 3);
        }

        [Fact]
        public void InterpolationControllerMovesBoneBetweenKeyframes()
        {
            AnimationInfo clip;
            BonePose arm = ArmWithClip(out clip);
            InterpolationController controller = new InterpolationController(clip, InterpolationMethod.Linear);
            // The pose takes its transform from the controller assigned to it, so the controller
            // must be attached before GetCurrentTransform is read.
            arm.CurrentController = controller;

            // Linear interpolation at 0.25 s of the 1 s clip gives 0.25 × 10 = 2.5 along x.
            controller.Update(0.25f);

            Assert.Equal(2.5f, arm.GetCurrentTransform().Translation.X, 3);
        }

        [Fact]
        public void MultiBlendControllerShiftsWeightsByElapsedShareOfBlend()
        {
            AnimationInfo clip;
            BonePose arm = ArmWithClip(out clip);
            AnimationController still = new AnimationController(clip);
            AnimationController atEnd = new AnimationController(clip);
            // Set to the clip's end, this controller holds the arm at x = 10, while the other
            // holds it at x = 0.
            atEnd.ElapsedTimeInSeconds = 1;
            MultiBlendController blend = new MultiBlendController();
            // A blend with zero arguments leaves the still controller alone at full weight.
            blend.BlendTo(still, 0, 0);

            blend.BlendTo(atEnd, 2, 0.5f);

            // The asserted weights match the elapsed share of the blend: 0.5 / 2 = 0.25 for the
            // new controller, and the remaining 0.75 for the old one.
            Assert.Equal(0.75f, blend[still], 3);
            Assert.Equal(0.25f, blend[atEnd], 3);
            // The weighted translation is 0.75 × 0 + 0.25 × 10 = 2.5.
            Assert.Equal(2.5f, blend.GetBoneCurrentTransform(arm).Translation.X, 3);
        }

        [Fact]
        public void FontFromPlainXmlMeasuresTwoLines()
        {
            string root = Path.Combine(Path.GetTempPath(), "FreedomQuestTests", Guid.NewGuid().ToString());
            Directory.CreateDirectory(root);
            File.WriteAllText(Path.Combine(root, "Font.xml"),
                "<Font><LineSpacing>12</LineSpacing><Spacing>1</Spacing><Glyphs>" +
                "<Glyph Name=\"a\"><Bounds><X>0</X><Y>0</Y><Width>5</Width><Height>12</Height></Bounds></Glyph>" +
                "<Glyph Name=\"b\"><Bounds><X>5</X><Y>0</Y><Width>7</Width><Height>12</Height></Bounds></Glyph>" +
                "</Glyphs></Font>");

            // The font is loaded from the plain Font.xml in the content root.
            Font font = new ContentManager(null, root).Load<Font>("Font");
            // The folder is removed right after loading and before the asserts, so a failed assert
            // leaves nothing behind.
            Directory.Delete(root, true);

            // "ab" is 5 + 1 spacing + 7 = 13 wide, and "a" is only 5, so the width is 13. Spacing
            // is added between glyphs only. Two lines at a line spacing of 12 give a height of 24.
            Assert.Equal(new Size(13, 24), font.MeasureText("ab\na"));
        }

        [Fact]
        public void ComplexTextParserReadsTextAndElements()
        {
            ComplexTextParser parser = new ComplexTextParser("Press <control name=\"Jump\"/> now");
            List<string> nodes = new List<string>();
            while (parser.Read())
            {
                // Elements are recorded as name and "name" attribute, and all other nodes as node
                // type and value.
                nodes.Add(parser.NodeType == XmlNodeType.Element
                    ? parser.NodeName + ":" + parser.GetAttribute("name")
                    : parser.NodeType + ":" + parser.Value);
            }

            // The element splits the text into two text nodes, and each keeps its surrounding
            // space.
            Assert.Equal(new[] { "Text:Press ", "control:Jump", "Text: now" }, nodes);
        }
    }
}
