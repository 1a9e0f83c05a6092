/*
 * Models a four-dimensional cube as 16 points and 32 edges, drawn in 3D as an outer cube of
 * half-width 1 and an inner cube of half-width 0.5. Players claim edges through setEdgeOwnership,
 * which finds squares whose four edges are all owned, gives them to the claiming player, and ends
 * the game at 24 squares. rotate sets new targets that Update blends toward, and updateVertices
 * copies the result into the arrays Draw renders. closestPoint and closestEdge map a screen
 * position back to a point or unowned edge via Projection2DOfPoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using FourCube.Managers;

namespace FourCube
{
    public class RotatingHypercube
    {
        /// <summary>
        /// Each of the 16 points has 4 edges and each edge joins two points: 16·4/2 = 32.
        /// </summary>
        public const int NUM_EDGES = 32;
        /// <summary>
        /// A 4D cube has 24 square faces; reaching this count in setEdgeOwnership ends the game.
        /// </summary>
        private const int MAX_FACES = 24;

        /// <summary>
        /// Progress from previousPointTargets (0) to currentPointTargets (1); rotate resets it and
        /// Update raises it.
        /// </summary>
        private float rotationPercent = 0;

        private Vector3[] points;
        /// <summary>
        /// Animated positions, recomputed by Update and read by updateVertices and the
        /// screen-projection methods.
        /// </summary>
        private Vector3[] currentPoints;
        /// <summary>
        /// Start of the current animation: the drawn positions at the moment rotate was called, so
        /// a rotate during an animation continues from the in-between pose.
        /// </summary>
        private Vector3[] previousPointTargets;
        private Vector3[] currentPointTargets;
        /// <summary>
        /// Two entries per edge: edge i uses indexes 2i and 2i+1, in the order of its endpoints.
        /// </summary>
        public VertexPositionColor[] vertices;
        /// <summary>
        /// Endpoint point indexes of each edge; the second is the first plus a power of two, so the
        /// two differ in exactly one bit.
        /// </summary>
        private int[,] edges;
        /// <summary>
        /// 0 means unowned, otherwise the owner's player number, starting at 1 (Draw reads
        /// players[owner - 1]).
        /// </summary>
        public int[] edgeOwnership;
        /// <summary>
        /// faces, faceVertexPoints, faceVertices and faceOwnership are parallel lists: entry n of
        /// each describes the same completed square, and setEdgeOwnership appends to all four
        /// together.
        /// </summary>
        private List<List<int>> faces;
        private List<int[]> faceVertexPoints;
        private List<VertexPositionColor[]> faceVertices;
        private List<int> faceOwnership;

        /// <summary>
        /// Each Update covers rotationRate/60 of an animation; at 0.5 a rotation takes 120 calls.
        /// </summary>
        public float rotationRate;

        /// <summary>
        /// Used for the "parade" at the end.
        /// </summary>
        private float timeForWinnerFaceChange;
        /// <summary>
        /// Accumulates 1/60 per Update during the parade and is reset each time a face changes.
        /// </summary>
        private float timeSinceWinnerFaceChange;
        /// <summary>
        /// Position in CubeGame.winningPlayers of the winner whose turn is next.
        /// </summary>
        private int winnerIndex;
        private Random rand = new Random();

        /// <summary>
        /// Game-over state is static on CubeGame, so a new cube clears the previous round's flag
        /// and winners before building itself.
        /// </summary>
        public RotatingHypercube()
        {
            CubeGame.isGameOver = false;
            CubeGame.winningPlayers.Clear();
            generate();
            rotationRate = .5f;
        }

        public void generate()
        {
            points = new Vector3[16];
            currentPoints = new Vector3[16];
            currentPointTargets = new Vector3[16];
            previousPointTargets = new Vector3[16];
            edges = new int[NUM_EDGES, 2];
            vertices = new VertexPositionColor[NUM_EDGES * 2];
            edgeOwnership = new int[NUM_EDGES];
            faces = new List<List<int>>();
            faceVertices = new List<VertexPositionColor[]>();
            faceVertexPoints = new List<int[]>();
            faceOwnership = new List<int>();
            int count = 0;
            int edgeCount = 0;

            // Point index is x·8 + y·4 + z·2 + q, so bit 0 is q, bit 1 z, bit 2 y and bit 3 x. For
            // each bit that is 0 in count, an edge goes to the point with that bit set, which
            // creates every edge exactly once. Example: count 5 has bits 1 and 3 clear, so edges
            // 5–7 and 5–13 are added.
            for (int x = 0; x < 2; x++)
                for (int y = 0; y < 2; y++)
                    for (int z = 0; z < 2; z++)
                        for (int q = 0; q < 2; q++)
                        {
                            if (count % 2 == 0)
                            {
                                edges[edgeCount, 0] = count;
                                edges[edgeCount, 1] = count + 1;
                                edgeCount++;
                            }

                            if ((count / 2) % 2 == 0)
                            {
                                edges[edgeCount, 0] = count;
                                edges[edgeCount, 1] = count + 2;
                                edgeCount++;
                            }

                            if ((count / 4) % 2 == 0)
                            {
                                edges[edgeCount, 0] = count;
                                edges[edgeCount, 1] = count + 4;
                                edgeCount++;
                            }

                            if ((count / 8) % 2 == 0)
                            {
                                edges[edgeCount, 0] = count;
                                edges[edgeCount, 1] = count + 8;
                                edgeCount++;
                            }

                            // q selects the cube: q=0 puts the corner at ±1 on each axis, q=1
                            // halves it to ±0.5. Example: index 5 is (-1, 1, -1) halved to (-0.5,
                            // 0.5, -0.5).
                            points[count] = new Vector3((x * 2 - 1), (y * 2 - 1), (z * 2 - 1));
                            if (q == 1)
                            {
                                points[count] /= 2;
                            }

                            // All three position sets start equal, so nothing moves until rotate
                            // is called.
                            currentPoints[count] = points[count];
                            currentPointTargets[count] = points[count];
                            previousPointTargets[count] = points[count];

                            count++;
                        }

            // Fills the vertex array so it is valid before the first Update.
            updateVertices();
        }

        public void Update()
        {
            // Linear blend clamped at 1: with rotationRate 0.5, rotationPercent rises by 1/120 per
            // call and the points rest on their targets after 120 calls.
            rotationPercent = Math.Min(1, rotationPercent + rotationRate / 60);
            for (int counter = 0; counter < 16; counter++)
            {
                currentPoints[counter] = (currentPointTargets[counter] * (rotationPercent)) + (previousPointTargets[counter] * (1 - rotationPercent));
            }
            // Parade: at shrinking intervals, one random square not yet owned by the current
            // winner is recolored to that winner, with winners taking turns.
            if (CubeGame.isGameOver)
            {
                timeSinceWinnerFaceChange += .0166666666666666666f;

                if (timeSinceWinnerFaceChange > timeForWinnerFaceChange)
                {
                    // The check used the old interval; the next is 70% of it, floored at 0.1: 1,
                    // 0.7, 0.49, 0.343 and so on, down to 0.1 in units of 60 calls.
                    timeForWinnerFaceChange = Math.Max(.1f, timeForWinnerFaceChange * .7f);
                    timeSinceWinnerFaceChange = 0;
                    // Requires winningPlayers to be non-empty; the modulo wraps winnerIndex so
                    // each winner gets a turn in order.
                    int currentWinningPlayer = CubeGame.winningPlayers[winnerIndex];
                    winnerIndex = (winnerIndex + 1) % CubeGame.winningPlayers.Count;



                    //Pick a random side.
                    for (int counter1 = 0; counter1 < 200; counter1++)
                    {
                        // Each of up to 200 tries picks a random face; if every try lands on a
                        // face this winner already owns, this turn changes nothing.
                        int randomIndex = rand.Next(faces.Count);
                        if (faceOwnership[randomIndex] != currentWinningPlayer)
                        {
                            CubeGame.soundManager.PlayHyperCubeSound(SoundManager.HypercubeSoundList.Surface);
                            faceOwnership[randomIndex] = currentWinningPlayer;
                            for (int counter = 0; counter < faces[randomIndex].Count; counter++)
                            {
                                // The face's edges are recolored too, so edges it shares with
                                // other faces switch to this winner.
                                edgeOwnership[faces[randomIndex][counter]] = currentWinningPlayer;
                            }
                            break;
                        }
                    }
                }


            }
            // Runs every call, both to push animated positions into the vertex arrays and to reset
            // their colors to white after Draw changed them.
            updateVertices();
        }

        /// <summary>
        /// Moves each target to the next corner of the square formed by the sign of x and the
        /// inner/outer choice: inner x&gt;0 → outer x&gt;0 → outer x&lt;0 → inner x&lt;0 → inner
        /// x&gt;0. Example: (0.5,0.5,0.5) → (1,1,1) → (-1,1,1) → (-0.5,0.5,0.5) and back after four
        /// calls. The exact float comparisons hold because targets only ever take ±1 and ±0.5,
        /// which doubling and halving keep exact.
        /// </summary>
        public void rotate()
        {
            CubeGame.soundManager.PlayHyperCubeSound(SoundManager.HypercubeSoundList.Shift);
            for (int counter = 0; counter < 16; counter++)
            {
                Vector3 tempTarget = currentPointTargets[counter];
                if (tempTarget.X == .5f)
                {
                    currentPointTargets[counter] *= 2f;
                }
                else if (tempTarget.X == 1)
                {
                    currentPointTargets[counter].X = -1;
                }
                else if (tempTarget.X == -1)
                {
                    currentPointTargets[counter] /= 2f;
                }
                else if (tempTarget.X == -.5f)
                {
                    currentPointTargets[counter].X = .5f;
                }
                // The new animation starts from where the point is drawn now, not from its old
                // target, so rotating mid-animation does not jump.
                previousPointTargets[counter] = currentPoints[counter];
            }
            rotationPercent = 0;
        }

        /// <summary>
        /// Claims edgeIndex for playerNum and reports whether that closes at least one square whose
        /// four edges are all owned. With testOnly, the same search runs but no face is recorded
        /// and the edge's old owner is restored, so a caller can ask whether a move would close a
        /// face. An edge lies in exactly three squares, one for each direction other than its own,
        /// so up to three faces can close at once.
        /// </summary>
        public bool setEdgeOwnership(int edgeIndex, int playerNum, bool testOnly)
        {
            int oldOwnership = edgeOwnership[edgeIndex];
            // Set first so this edge counts as owned in the completeness check below.
            edgeOwnership[edgeIndex] = playerNum;
            bool foundFace = false;
            int topAxis = edges[edgeIndex, 0];
            int bottomAxis = edges[edgeIndex, 1];
            int dimensionAvoid = 0;
            // Finds the one bit in which the endpoints differ, the edge's own direction. Example:
            // edge 5–7 differs in bit 1, so dimensionAvoid is 1.
            for (int counter = 0; counter < 4; counter++)
            {
                if (topAxis / (int)Math.Pow(2, counter) % 2 != bottomAxis / (int)Math.Pow(2, counter) % 2)
                {
                    dimensionAvoid = counter;
                }
            }
            // The pairs (0,1), (0,2), (1,2) are shifted past dimensionAvoid to pairs of the other
            // three bits; with dimensionAvoid 1 they become (0,2), (0,3), (2,3). Fixing both bits
            // of a pair at topAxis's values leaves a square spanned by the edge's direction and
            // the remaining bit.
            for (int dim1 = 0; dim1 < 2; dim1++)
            {
                for (int dim2 = dim1 + 1; dim2 < 3; dim2++)
                {
                    //Get the coordinates to match the axis we want.
                    List<int> foundConnectingEdges = new List<int>();
                    int dimOne = dim1;
                    int dimTwo = dim2;
                    if (dimOne >= dimensionAvoid)
                        dimOne++;
                    if (dimTwo >= dimensionAvoid)
                        dimTwo++;

                    int topAxisPoint1 = topAxis / (int)Math.Pow(2, dimOne) % 2;
                    int topAxisPoint2 = topAxis / (int)Math.Pow(2, dimTwo) % 2;

                    bool hasFoundANewEdge = false;
                    // Collects every edge whose two endpoints both match topAxis in the two fixed
                    // bits: the four sides of that square, edgeIndex included.
                    for (int counter = 0; counter < NUM_EDGES; counter++)
                    {
                        if
                        (
                            (
                                    (
                                        edges[counter, 0] / (int)Math.Pow(2, dimOne) % 2 == topAxisPoint1 &&
                                        edges[counter, 1] / (int)Math.Pow(2, dimOne) % 2 == topAxisPoint1 &&
                                        edges[counter, 0] / (int)Math.Pow(2, dimTwo) % 2 == topAxisPoint2
                                    )
                                &&
                                    edges[counter, 1] / (int)Math.Pow(2, dimTwo) % 2 == topAxisPoint2
                            )
                        )
                        {

                            foundConnectingEdges.Add(counter);
                            if (edgeOwnership[counter] == 0)
                            {
                                hasFoundANewEdge = true;
                            }
                        }
                    }
                    // No unowned side means the square is complete. Faces are recorded only here,
                    // so a square is added once as long as the edge passed in was unowned before
                    // the call.
                    if (!hasFoundANewEdge)
                    {
                        foundFace = true;
                        //face found.
                        if (!testOnly)
                        {
                            faces.Add(foundConnectingEdges);
                            int[] faceVertexPointsArray = new int[4];
                            foreach (int faceEdge in foundConnectingEdges)
                            {
                                if (faceEdge != edgeIndex)
                                {
                                    // The side parallel to edgeIndex also runs along
                                    // dimensionAvoid. Both edges list their lower index first, so
                                    // the order a0, a1, b0, b1 makes a triangle strip whose two
                                    // triangles share the diagonal a1–b0 and cover the square.
                                    if (edges[faceEdge, 0] / (int)Math.Pow(2, dimensionAvoid) % 2 != edges[faceEdge, 1] / (int)Math.Pow(2, dimensionAvoid) % 2)
                                    {
                                        faceVertexPointsArray[0] = edges[edgeIndex, 0];
                                        faceVertexPointsArray[1] = edges[edgeIndex, 1];
                                        faceVertexPointsArray[2] = edges[faceEdge, 0];
                                        faceVertexPointsArray[3] = edges[faceEdge, 1];
                                    }
                                }
                                // Every side, including ones owned by other players, passes to the
                                // player who closed the square.
                                edgeOwnership[faceEdge] = playerNum;
                            }
                            faceOwnership.Add(playerNum);
                            VertexPositionColor[] vertexPositionTemp = new VertexPositionColor[4];
                            faceVertexPoints.Add(faceVertexPointsArray);
                            faceVertices.Add(vertexPositionTemp);
                        }
                        Console.WriteLine("Face deteected");

                    }
                }
            }

            // With all 24 squares owned, every player tied at the highest face count becomes a
            // winner; e.g. counts 10, 10 and 4 make players 1 and 2 winners.
            if (faces.Count == MAX_FACES)
            {
                // Sized players.Count + 1 so player numbers, which start at 1, index it directly.
                int[] playerFaceOwned = new int[CubeGame.players.Count + 1];
                int maxPlayerFaceOwned = 0;
                int maxPlayerFaceOwner = 0;
                foreach (int faceOwner in faceOwnership)
                {
                    playerFaceOwned[faceOwner]++;
                    if(playerFaceOwned[faceOwner]> maxPlayerFaceOwned)
                    {
                        maxPlayerFaceOwned = playerFaceOwned[faceOwner];
                        maxPlayerFaceOwner = faceOwner;
                    }
                }

                for (int counter = 1; counter < playerFaceOwned.Length; counter++)
                {
                    if (playerFaceOwned[counter] == maxPlayerFaceOwned)
                    {
                        CubeGame.winningPlayers.Add(counter);
                    }
                }

                // Starts the parade that Update runs after game over, with a first interval of 1.
                timeForWinnerFaceChange = 1;
                CubeGame.instance.GameOver();
            }
            // In test mode only edgeIndex was changed, so restoring it undoes the probe.
            if (testOnly)
            {
                edgeOwnership[edgeIndex] = oldOwnership;
            }
            return foundFace;
        }

        /// <summary>
        /// Draws in layers: every edge in gray (black on the second pass), owned edges again in
        /// their owner's color, completed squares blended additively on the second pass, and
        /// finally every point. Owner colors are doubled before Color clamps each channel to 1, so
        /// they come out brighter: a channel of 100 becomes about 0.78, one of 200 becomes 1.
        /// </summary>
        public void Draw(bool secondPass)
        {
            CubeGame.graphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            BasicEffect effect = CubeGame.effect;
            effect.TextureEnabled = false;

            effect.World = CubeGame.world;
            effect.View = CubeGame.view;
            effect.Projection = CubeGame.projection;
            effect.VertexColorEnabled = true;

            for (int counter = 0; counter < vertices.Length; counter++)
            {
                if (secondPass)
                {
                    vertices[counter].Color = new Color(new Vector3(0, 0, 0));
                }
                else
                {
                    vertices[counter].Color = new Color(new Vector3(.25f, .25f, .25f));
                }
            }
            effect.CurrentTechnique.Passes[0].Apply();
            // vertices.Length / 2 is 32 lines, one per edge.
            CubeGame.graphics.GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, vertices, 0, vertices.Length / 2);


            for (int counter = 0; counter < NUM_EDGES; counter++)
            {

                if (edgeOwnership[counter] != 0)
                {
                    // Owner numbers start at 1, hence the - 1 into the players list.
                    Color tempColor = CubeGame.players[edgeOwnership[counter] - 1].playerColor;
                    Vector3 vertexColor = new Vector3((float)tempColor.R / 255,
                        (float)tempColor.G / 255,
                        (float)tempColor.B / 255);
                    vertexColor *= 2;
                    vertices[counter * 2].Color = new Color(vertexColor);
                    vertices[counter * 2 + 1].Color = new Color(vertexColor);
                    effect.CurrentTechnique.Passes[0].Apply();
                    // Each owned edge is drawn by its own call, one line starting at its vertex
                    // pair 2i.
                    CubeGame.graphics.GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, vertices, counter * 2, 1);

                }



            }

            // With depth testing off and additive blending, overlapping translucent squares
            // brighten each other instead of hiding one another.
            CubeGame.graphics.GraphicsDevice.DepthStencilState = DepthStencilState.None;
            CubeGame.graphics.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            CubeGame.graphics.GraphicsDevice.BlendState = BlendState.Additive;
            if (secondPass)
            {
                for (int counter = 0; counter < faceVertices.Count; counter++)
                {
                    Color tempColor = CubeGame.players[faceOwnership[counter] - 1].playerColor;
                    Vector3 tempVector = new Vector3((float)tempColor.R / 255,
                        (float)tempColor.G / 255,
                        (float)tempColor.B / 255);
                    tempVector *= .5f;
                    for (int counterTwo = 0; counterTwo < faceVertices[counter].Count(); counterTwo++)
                    {
                        faceVertices[counter][counterTwo].Color = new Color(tempVector);
                    }
                    effect.CurrentTechnique.Passes[0].Apply();
                    // Four vertices as a triangle strip give the two triangles of the square, in
                    // the order set up in setEdgeOwnership.
                    CubeGame.graphics.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip, faceVertices[counter], 0, 2);
                }
            }

            // Points come from the line vertices, so each point is drawn once per edge touching
            // it, four times in all.
            for (int counter = 0; counter < vertices.Length; counter++)
            {
                vertices[counter].Color = new Color(new Vector3(1, .75f, .25f));
            }
            CubeGame.graphics.GraphicsDevice.BlendState = BlendState.Opaque;
            effect.CurrentTechnique.Passes[0].Apply();
            CubeGame.graphics.GraphicsDevice.DrawUserPrimitives(PrimitiveType.PointList, vertices, 0, vertices.Length);
        }

        /// <summary>
        /// Redraws one edge as a white line using whatever depth and blend states the device
        /// currently holds.
        /// </summary>
        public void DrawEdge(int edgeIndex, Vector3 color)
        {
            BasicEffect effect = CubeGame.effect;
            effect.TextureEnabled = false;

            effect.World = CubeGame.world;
            effect.View = CubeGame.view;
            effect.Projection = CubeGame.projection;
            effect.VertexColorEnabled = true;

            vertices[edgeIndex * 2].Color = Color.White;
            vertices[edgeIndex * 2 + 1].Color = Color.White;
            effect.CurrentTechnique.Passes[0].Apply();
            CubeGame.graphics.GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, vertices, edgeIndex * 2, 1);
        }

        /// <summary>
        /// Copies the animated positions into the per-edge line vertices and the per-face quad
        /// vertices and resets all their colors to white; Draw recolors them afterwards.
        /// </summary>
        public void updateVertices()
        {
            for (int counter = 0; counter < NUM_EDGES; counter++)
            {
                vertices[counter * 2].Position = currentPoints[edges[counter, 0]];
                vertices[counter * 2].Color = Color.White;
                vertices[counter * 2 + 1].Position = currentPoints[edges[counter, 1]];
                vertices[counter * 2 + 1].Color = Color.White;
            }

            for (int counter = 0; counter < faceVertices.Count; counter++)
            {
                faceVertices[counter][0].Position = currentPoints[faceVertexPoints[counter][0]];
                faceVertices[counter][1].Position = currentPoints[faceVertexPoints[counter][1]];
                faceVertices[counter][2].Position = currentPoints[faceVertexPoints[counter][2]];
                faceVertices[counter][3].Position = currentPoints[faceVertexPoints[counter][3]];
                faceVertices[counter][0].Color = Color.White;
                faceVertices[counter][1].Color = Color.White;
                faceVertices[counter][2].Color = Color.White;
                faceVertices[counter][3].Color = Color.White;

            }
            
        }

        /// <summary>
        /// Returns the point whose projected screen position is nearest; ties keep the lower index,
        /// and if none lies within 10000 pixels the result is 0.
        /// </summary>
        public int closestPoint(Vector2 point)
        {
            int closestVertexIndex = 0;
            float closestVertexDistance = 10000;
            for (int counter = 0; counter < currentPoints.Length; counter++)
            {
                Vector2 projectionTemp = Projection2DOfPoint(counter);
                float tempDistance = Vector2.Distance(projectionTemp, point);
                if (tempDistance < closestVertexDistance)
                {
                    closestVertexDistance = tempDistance;
                    closestVertexIndex = counter;
                }
            }

            return closestVertexIndex;
        }

        /// <summary>
        /// Passes the point through world, view and projection and divides by W to get normalized
        /// coordinates in -1..1. These are then mapped to an 800×600 screen with Y flipped: (0,0)
        /// lands at (400,300) and (1,1) at (800,0).
        /// </summary>
        public Vector2 Projection2DOfPoint(int pointIndex)
        {
            Vector4 tempVector = new Vector4(currentPoints[pointIndex].X, currentPoints[pointIndex].Y, currentPoints[pointIndex].Z, 1);
            
            tempVector = Vector4.Transform(tempVector, CubeGame.world);
            tempVector = Vector4.Transform(tempVector, CubeGame.view);
            tempVector = Vector4.Transform(tempVector, CubeGame.projection);

            Vector2 vectorTemp = new Vector2(tempVector.X / tempVector.W, tempVector.Y/tempVector.W);
            vectorTemp.X = (vectorTemp.X / 2 + .5f) * 800;
            vectorTemp.Y = (-vectorTemp.Y / 2 + .5f) * 600;

            return vectorTemp;
        }

        /// <summary>
        /// Measures the distance from a screen position to each unowned edge's projected segment;
        /// owned edges are skipped, so if none is unowned the result is 0, which may be an owned
        /// edge.
        /// </summary>
        public int closestEdge(Vector2 point)
        {
            int closestEdgeIndex = 0;
            float closestEdgeDistance = 10000;
            for (int counter = 0; counter < NUM_EDGES; counter++)
            {
                if (edgeOwnership[counter] == 0)
                {

                    Vector2 closestPointOnEdge = Vector2.Zero;
                    Vector2 point1 = Projection2DOfPoint(edges[counter, 0]);
                    Vector2 point2 = Projection2DOfPoint(edges[counter, 1]);
                    Vector2 point1ToPoint2 = point2 - point1;
                    // The length of point − point1 projected onto the edge direction.
                    float projectedLength = Vector2.Dot(point1ToPoint2, point - point1) / (Vector2.Distance(Vector2.Zero, point1ToPoint2));
                    // If the projection falls before point1 or beyond point2 (compared as squares
                    // to avoid a root), the nearer endpoint is used. A segment that projects to a
                    // single spot gives 0/0 = NaN, which fails both tests and also lands here.
                    // Example: point1 (0,0), point2 (10,0) and point (4,3) give length 4, so the
                    // nearest spot is (4,0) at distance 3; point (-2,1) gives -2 and falls back to
                    // point1.
                    if (!(projectedLength >= 0 && projectedLength * projectedLength <= Vector2.DistanceSquared(point1, point2)))
                    {
                        if (Vector2.DistanceSquared(point1, point) > Vector2.DistanceSquared(point2, point))
                        {
                            closestPointOnEdge = point2;
                        }
                        else
                        {
                            closestPointOnEdge = point1;
                        }
                    }
                    else
                    {
                        closestPointOnEdge = Vector2.Normalize((point2 - point1)) * projectedLength + point1;
                    }

                    float tempDistance = Vector2.Distance(point, closestPointOnEdge);
                    if (tempDistance < closestEdgeDistance)
                    {
                        closestEdgeDistance = tempDistance;
                        closestEdgeIndex = counter;
                    }
                }
            }

            return closestEdgeIndex;
        }


    }

}
