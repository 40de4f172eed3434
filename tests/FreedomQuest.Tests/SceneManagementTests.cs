/*
 * Checks three behaviours of the scene and particle library: a model node places its mesh child at
 * its bones' offsets in world space once the scene updates, rendering counts only objects the
 * camera can see, and a point-sprite particle pool holds a fixed number of particles and frees
 * those whose time has run out. The two scene tests build a scene manager on a real graphics
 * device and content through NewSceneManager, then add the two-bone test model from ArmModelNode.
 * The particle test needs neither.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.SceneManagement;
using SyroZo.SceneManagement.EffectManagement;
using SyroZo.SceneManagement.ParticleSystem;
using SyroZo.SceneManagement.RenderableNodes;
using SyroZo.SceneManagement.RenderManagement;
using Xunit;

namespace FreedomQuest.Tests
{
    public class SceneManagementTests
    {
        // A scene manager set up as the game does (mesh and line effects registered), with a
        // camera at z = 10 looking at the origin.
        private static SceneManager NewSceneManager()
        {
            Game game = new Game();
            GraphicsDevice device = new GraphicsDeviceManager(game).GraphicsDevice;
            ContentManager content = new ContentManager(game.Services);
            // Both effects are registered before the scene manager is built, under the same names
            // as the content assets they load.
            EffectCache.RegisterEffect(new StaticMeshEffect(content.Load<Effect>("StaticMesh"), "StaticMesh"));
            EffectCache.RegisterEffect(new LineEffect(content.Load<Effect>("Line"), "Line"));
            SceneManager sceneManager = new SceneManager(new RenderServices(device, content));
            CameraSceneNode camera = new CameraSceneNode(sceneManager);
            camera.Position = new Vector3(0, 0, 10);
            camera.Target = Vector3.Zero;
            // The frustum test below is judged against this camera, which looks down −Z from z =
            // 10.
            sceneManager.PrimaryCamera = camera;
            return sceneManager;
        }

        // A model whose one mesh (a box of size 2) hangs from bone "Arm" at (0, 5, 0) under bone
        // "Body" at (10, 0, 0).
        private static ModelSceneNode ArmModelNode(SceneManager sceneManager, Matrix worldTransformation)
        {
            GraphicsDevice device = sceneManager.RenderServices.GraphicsDevice;
            ModelBone body = new ModelBone("Body", null, Matrix.CreateTranslation(10, 0, 0));
            ModelBone arm = new ModelBone("Arm", body, Matrix.CreateTranslation(0, 5, 0));
            VertexPositionNormalTexture[] vertices =
            {
                new VertexPositionNormalTexture(new Vector3(-1), Vector3.Up, Vector2.Zero),
                new VertexPositionNormalTexture(new Vector3(1), Vector3.Up, Vector2.Zero),
            };
            VertexBuffer vertexBuffer = new VertexBuffer(device, 2 * VertexPositionNormalTexture.SizeInBytes, BufferUsage.None);
            vertexBuffer.SetData(vertices);
            ModelMeshPart part = new ModelMeshPart(0, 0, 2, 0, 0, VertexPositionNormalTexture.SizeInBytes,
                new VertexDeclaration(device, VertexPositionNormalTexture.VertexElements), new BasicEffect(device));
            ModelMesh mesh = new ModelMesh("Hand", arm, vertexBuffer, new IndexBuffer(device, 6, BufferUsage.None, IndexElementSize.SixteenBits), new[] { part });
            ModelSceneNode node = new ModelSceneNode(sceneManager, new Model(new[] { body, arm }, new[] { mesh }));
            // The node hangs from the root so that the scene manager's Update and Render reach it.
            node.AddToRootSceneNode();
            node.WorldTransformation = worldTransformation;
            return node;
        }

        [Fact]
        public void ModelNodePlacesMeshAtItsBoneInWorldOnUpdate()
        {
            SceneManager sceneManager = NewSceneManager();
            ModelSceneNode node = ArmModelNode(sceneManager, Matrix.CreateTranslation(0, 0, 100));

            sceneManager.Update(0);

            // The mesh sits under Arm (0, 5, 0), under Body (10, 0, 0), in a node moved to (0, 0,
            // 100), which sums to (10, 5, 100).
            Assert.Equal(new Vector3(10, 5, 100), ((Object3DSceneNode)node.Children[0]).WorldTransformation.Translation);
        }

        [Fact]
        public void SceneManagerRendersOnlyNodesInsideCameraFrustum()
        {
            SceneManager sceneManager = NewSceneManager();
            // Offsetting by (−10, −5) cancels the bones, so this mesh lands on the origin, the
            // camera's target.
            ArmModelNode(sceneManager, Matrix.CreateTranslation(-10, -5, 0));
            // This mesh lands at z = 40, behind the camera at z = 10, so only the first model
            // should count.
            ArmModelNode(sceneManager, Matrix.CreateTranslation(-10, -5, 40));

            sceneManager.Render();
            sceneManager.Update(0); // the counters report the frame before

            Assert.Equal(1, sceneManager.RenderServices.RenderDebugData.NumberOf3DObjectsRendered);
        }

        [Fact]
        public void ParticlePoolRefusesBeyondCapacityAndFreesDeadParticles()
        {
            // Capacity 2; the third argument of AddParticle is the time a particle lives.
            PointSpriteParticlePool pool = new PointSpriteParticlePool(2);
            Assert.True(pool.AddParticle(Vector3.Zero, Vector3.Zero, 1));
            Assert.True(pool.AddParticle(Vector3.Zero, Vector3.Zero, 3));
            // Both slots are full, so a third particle is refused.
            Assert.False(pool.AddParticle(Vector3.Zero, Vector3.Zero, 3));

            // After 2 seconds, the 1-second particle has expired and the 3-second one has 1 second
            // left, which frees one slot.
            pool.Update(2);

            Assert.Equal(1, pool.NumberOfActiveParticles);
            Assert.True(pool.AddParticle(Vector3.Zero, Vector3.Zero, 3));
        }
    }
}
