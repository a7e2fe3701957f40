/*
 * Draws rectangles as four-vertex triangle strips, with texture coordinates running from (0,0) at
 * the top-left to (1,1) at the bottom-right. The effect overloads apply each pass of the current
 * technique and draw once per pass. Only the box overload saves and restores blend, depth-stencil
 * and rasterizer state around those passes.
 */
using Microsoft.Xna.Framework.Graphics;
using System;
using Microsoft.Xna.Framework;
namespace RALRORIO.Effects.Noise
{
    class QuadFiller : IDisposable
    {
        readonly GraphicsDevice graphicsDevice;
        readonly VertexDeclaration declaration;
        /// <summary>
        /// Fixed quad spanning -1 to 1 on both axes, ordered top-left, top-right, bottom-left,
        /// bottom-right as the strip needs.
        /// </summary>
        readonly VertexPositionTexture[] vertices =
        {
            new VertexPositionTexture(new Vector3(-1,  1, 0), new Vector2(0, 0)),
            new VertexPositionTexture(new Vector3( 1,  1, 0), new Vector2(1, 0)),
            new VertexPositionTexture(new Vector3(-1, -1, 0), new Vector2(0, 1)),
            new VertexPositionTexture(new Vector3( 1, -1, 0), new Vector2(1, 1))
        };
        public QuadFiller(GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;
            declaration = new VertexDeclaration(VertexPositionTexture.VertexDeclaration.GetVertexElements());
        }
        /// <summary>
        /// Frees the vertex declaration created in the constructor.
        /// </summary>
        public void Dispose()
        {
            declaration.Dispose();
        }
        public void Fill(Effect effect)
        {
            foreach (var pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                Fill();
            }
        }
        public void Fill()
        {
            // Four strip vertices make two triangles.
            graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip, vertices, 0, 2, declaration);
        }
        public void Fill(Effect effect, float x0, float y0, float x1, float y1)
        {
            // Saved so states set by the passes do not carry into later drawing.
            var blendState = graphicsDevice.BlendState;
            var depthStencilState = graphicsDevice.DepthStencilState;
            var rasterizerState = graphicsDevice.RasterizerState;
            foreach (var pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                Fill(x0, y0, x1, y1);
            }
            graphicsDevice.BlendState = blendState;
            graphicsDevice.DepthStencilState = depthStencilState;
            graphicsDevice.RasterizerState = rasterizerState;
        }
        public void Fill(float x0, float y0, float x1, float y1)
        {
            // Built fresh on each call; y1 is the top edge, so Fill(-1, -1, 1, 1) matches the
            // fixed quad.
            var vertices = new[]
            {
                new VertexPositionTexture(new Vector3(x0, y1, 0), new Vector2(0, 0)),
                new VertexPositionTexture(new Vector3(x1, y1, 0), new Vector2(1, 0)),
                new VertexPositionTexture(new Vector3(x0, y0, 0), new Vector2(0, 1)),
                new VertexPositionTexture(new Vector3(x1, y0, 0), new Vector2(1, 1))
            };
            graphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip, vertices, 0, 2, declaration);
        }
   }
}
