/*
 * Builds a line-list outline of a point light each Update and draws it through the shared
 * LineRenderer in Render. The outline is a small axis cross, a ring and rays sized from the
 * light's range, and a ring at the full range. The rings and rays are rotated into the plane
 * facing the primary camera's view direction, so Update must run before Render for the outline to
 * follow the light and the camera.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.SceneManagement.RenderManagement;
using SyroZo.Utilities.Core;

namespace SyroZo.SceneManagement.DebugDrawers
{
   public class LightDebugSceneNode : SceneNode, IRenderable, IAnimated
   {
       private ILight light;
       private RenderInstance request;
       private bool renderEnabled = true;
       /// <summary>
       /// Line-list points: each consecutive pair is one segment.
       /// </summary>
       private List<Vector3> linePoints = new List<Vector3>();

       public LightDebugSceneNode(SceneManager sceneManager)
           : base(sceneManager)
       {
       }

       public ILight Light
       {
           get { return this.light; }
           set { this.light = value; }
       }

       public bool RenderEnabled
       {
           get { return this.renderEnabled; }
           set { this.renderEnabled = value; }
       }

       public void RegisterForRendering(IRenderWorkingSet renderingSet)
       {
           // Created once and reused, so every registration submits the same instance for the
           // Debug pass with the "Line" name.
           if (this.request == null)
           {
               this.request = new RenderInstance(this, RenderPass.Debug, "Line", null);
           }

           renderingSet.RegisterForRendering(this.request);
       }

       public int Render(IRenderWorkingSet renderingSet)
       {
           // Lines are drawn without depth testing, so the outline stays visible through geometry.
           // Nothing is drawn without a light; Update leaves the list empty in that case.
           if (this.light == null)
           {
               return 0;
           }

           renderingSet.RenderServices.LineRenderer.DrawLine(this.linePoints, linePoints.Count, this.light.Color, false);

           return 0;
       }

       public bool UpdateEnabled
       {
           get { return true; }
       }

       public void Update(float elapsedTime)
       {
           // Cleared first so a removed light, or a light of another type, leaves no stale
           // outline.
           this.linePoints.Clear();

           if (this.light == null)
           {
               return;
           }

           // Only point lights produce points; other types leave the list empty.
           switch (this.light.Type)
           {
               case LightType.Point:
               {
                   AddPointLightData();
                   break;
               }
           }
       }

       private void AddPointLightData()
       {
           PointLightSceneNode pointLight = this.light as PointLightSceneNode;

           // A range of 100 gives 0.1 + 100 / 200 = 0.6, so the inner ring has radius 0.6 and the
           // rays run from 0.6 to 0.9.
           float renderSize = 0.1f + pointLight.Range / 200f;

           // Per point light the list holds 6 cross points, 40 for the 20-sided ring, 20 for the
           // rays and 100 for the range ring: 166 points, 83 segments.
           AddCross(pointLight.Position, 0.05f);
           AddCircle(pointLight.Position, renderSize, 20);
           AddLightRays(pointLight.Position, renderSize, renderSize / 2);
           AddCircle(pointLight.Position, pointLight.Range, 50);
       }

       private void AddCross(Vector3 position, float radius)
       {
           Vector3[] vectors = new Vector3[6];
           vectors[0] = new Vector3(radius, 0, 0);
           vectors[1] = new Vector3(-radius, 0, 0);
           vectors[2] = new Vector3(0, radius, 0);
           vectors[3] = new Vector3(0, -radius, 0);
           vectors[4] = new Vector3(0, 0, radius);
           vectors[5] = new Vector3(0, 0, -radius);

           foreach (Vector3 vector in vectors)
           {
               this.linePoints.Add(vector + position);
           }
       }

       private void AddCircle(Vector3 position, float radius, int numSides)
       {
           Matrix rotationMatrix = GetViewRotationMatrix();

           Vector3? startVector = null;
           // Takes numSides + 1 steps so the last point repeats the first angle and closes the
           // ring; each step after the first emits one segment, numSides in all.
           for (int i = 0; i < numSides + 1; i++)
           {
               // The circle is built in the local YZ plane; the rotation maps Y onto the matrix Up
               // axis and Z onto Backward, both perpendicular to the view direction.
               Vector3 vector = new Vector3(0,
                                            (float)Math.Sin(2 * Math.PI * i / numSides),
                                            (float)Math.Cos(2 * Math.PI * i / numSides)) * radius;

               vector = Vector3.Transform(vector, rotationMatrix) + position;

               if (startVector.HasValue)
               {
                   this.linePoints.Add(startVector.Value);
                   this.linePoints.Add(vector);
               }

               startVector = vector;
           }
       }
       
       private void AddLightRays(Vector3 position, float radius, float length)
       {
           Matrix rotationMatrix = GetViewRotationMatrix();
           int numLightRays = 10;

           // Ten rays 36 degrees apart, each running outward from radius to radius + length.
           for (int i = 0; i < numLightRays; i++)
           {
               Vector3 vectorCloser = new Vector3(0,
                                            (float)Math.Sin(2 * Math.PI * i / numLightRays),
                                            (float)Math.Cos(2 * Math.PI * i / numLightRays)) * radius;
               vectorCloser = Vector3.Transform(vectorCloser, rotationMatrix) + position;

               Vector3 vectorFurther = new Vector3(0,
                                            (float)Math.Sin(2 * Math.PI * i / numLightRays),
                                            (float)Math.Cos(2 * Math.PI * i / numLightRays)) * (radius + length);
               vectorFurther = Vector3.Transform(vectorFurther, rotationMatrix) + position;

               this.linePoints.Add(vectorCloser);
               this.linePoints.Add(vectorFurther);
           }
       }

       private Matrix GetViewRotationMatrix()
       {
           // Target minus Position is the viewing direction; as the Right axis it leaves Up and
           // Backward spanning the plane that faces the camera.
           Vector3 directionToCamera = Vector3.Normalize(this.SceneManager.PrimaryCamera.Target - this.SceneManager.PrimaryCamera.Position);

           Vector3[] axies = new Vector3[2];
           // The helper axis is chosen away from the larger of X and Y so the cross product below
           // does not collapse towards zero.
           if (Math.Abs(directionToCamera.X) > Math.Abs(directionToCamera.Y))
           {
               axies[0] = new Vector3(0, 1, 0);
           }
           else
           {
               axies[0] = new Vector3(1, 0, 0);
           }

           // The second cross product makes Up exactly perpendicular to both other axes.
           axies[1] = Vector3.Normalize(Vector3.Cross(directionToCamera, axies[0]));
           axies[0] = Vector3.Normalize(Vector3.Cross(axies[1], directionToCamera));

           Matrix sphereOrientation = Matrix.Identity;
           sphereOrientation.Right = directionToCamera;
           sphereOrientation.Up = axies[0];
           sphereOrientation.Backward = axies[1];

           return sphereOrientation;
       }


   }
}
