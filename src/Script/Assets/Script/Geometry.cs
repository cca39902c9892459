/*
 * Builds Unity meshes and the arrays that feed them. CreateRectangle makes a four-vertex quad and
 * CreateRound makes a triangle fan shaped as a disc or ellipse. Each fills local vertex, normal,
 * UV, colour and index arrays, hands them to a new Mesh and recomputes its bounds. GetTileUVArray
 * returns four UVs in the quad's own vertex order (top-left, top-right, bottom-left,
 * bottom-right), so they can replace a quad's uv to show one cell of a tiled texture.
 * GetColourArray fills an array of any length with one colour.
 */
using UnityEngine;
using System.Runtime.CompilerServices;


    public class Geometry
    {
        public Geometry()
        {
        }

        // 要素数4で作る
        public static Mesh CreateRectangle(Vector2 size, bool isSeeForward = true, bool isHaveColour = true)
        {
            // size is a half-extent: the vertices sit at plus and minus size, so size (1, 0.5)
            // gives a quad 2 wide and 1 tall, centred on the origin.
            const int VERTCOUNT = 4;

            Vector3[] vertices = new Vector3[VERTCOUNT];
            Vector3[] normals = new Vector3[VERTCOUNT];
            Vector2[] uv = new Vector2[VERTCOUNT];
            Color[] colors = new Color[VERTCOUNT];
            int[] triangles = new int[6];

            // True lays the quad in the XY plane facing -Z. False lays it flat in the XZ plane
            // facing up, with size.y running along Z.
            if (isSeeForward)
            {
                vertices[0] = new Vector3(-size.x, size.y);
                vertices[1] = new Vector3(size.x, size.y);
                vertices[2] = new Vector3(-size.x, -size.y);
                vertices[3] = new Vector3(size.x, -size.y);
            }
            else
            {
                vertices[0] = new Vector3(-size.x, 0, size.y);
                vertices[1] = new Vector3(size.x, 0, size.y);
                vertices[2] = new Vector3(-size.x, 0, -size.y);
                vertices[3] = new Vector3(size.x, 0, -size.y);
            }

            for (int vertexIndex = 0; vertexIndex < VERTCOUNT; vertexIndex++)
            {
                normals[vertexIndex] = isSeeForward ? -Vector3.forward : Vector3.up;
                colors[vertexIndex] = Color.white;
            }

            // UV order matches the vertex order: top-left (0,1), top-right (1,1), bottom-left
            // (0,0), bottom-right (1,0).
            uv[0] = new Vector2(0, 1);
            uv[1] = new Vector2(1, 1);
            uv[2] = new Vector2(0, 0);
            uv[3] = new Vector2(1, 0);

            // The two triangles (0,1,2) and (2,1,3) share the 1-2 diagonal, and both wind
            // clockwise when seen from the side the normals point to.
            triangles[0] = 0;
            triangles[1] = 1;
            triangles[2] = 2;

            triangles[3] = 2;
            triangles[4] = 1;
            triangles[5] = 3;

            Mesh mesh = new Mesh();
            mesh.name = "mesh";
            mesh.vertices = vertices;
            mesh.normals = normals;
            mesh.uv = uv;
            mesh.triangles = triangles;

            // Without colour the mesh gets no vertex colours, and the white array above goes
            // unused.
            if (isHaveColour)
            {
                mesh.colors = colors;
            }

            mesh.RecalculateBounds();

            vertices = null;
            normals = null;
            colors = null;
            uv = null;
            triangles = null;

            return mesh;
        }

        public static Mesh CreateRound(Vector2 diametre, int pieces, bool isHaveColour = true)
        {
            // Each axis acts as a radius: rim points lie diametre.x and diametre.y from the
            // centre, so the shape spans twice that. Negative axes are made positive first.
            diametre = Math.Abs(diametre);

            // Fewer than four pieces are raised to four, the coarsest fan this builds.
            if (pieces < 4)
            {
                pieces = 4;
            }

            // pieces数から頂点数を決定
            int vertCount = pieces + 0x1;

            // 1ピースあたりの角度
            float onePieceAngle = (360.0f / pieces);

            // 頂点をピースの数だけ用意する
            Vector3[] vertices = new Vector3[vertCount];
            Vector3[] normals = new Vector3[vertCount];
            Vector2[] uv = new Vector2[vertCount];
            Color[] colors = new Color[vertCount];

            // 中心の頂点
            vertices[0] = Vector3.zero;
            // Vertex 1 is the rim point at angle 0, straight up the Y axis. The loop below places
            // the other rim vertices clockwise from it (seen with X right and Y up).
            vertices[1] = new Vector3(0, diametre.y, 0);

            normals[0] = Vector3.forward;
            normals[1] = Vector3.forward;

            colors[0] = Color.white;
            colors[1] = Color.white;

            // The centre maps to the middle of the texture and vertex 1 to the top middle.
            uv[0] = new Vector2(0.5f, 0.5f);
            uv[1] = new Vector2(0.5f, 1.0f);


            float pAngle = 0;
            float pAngleX = 0;
            float pAngleY = 0;

            // Rim vertex k sits at (k-1)*360/pieces degrees. With pieces 4 that is 90, 180 and 270
            // degrees for vertices 2 to 4, giving (x,0), (0,-y) and (-x,0).
            for (int vertexIndex = 2; vertexIndex < vertCount; vertexIndex++)
            {
                pAngle = onePieceAngle * (vertexIndex - 1) * Mathf.Deg2Rad;
                pAngleX = Mathf.Sin(pAngle);
                pAngleY = Mathf.Cos(pAngle);

                vertices[vertexIndex] = new Vector3(
                    pAngleX * diametre.x,
                    pAngleY * diametre.y, 0);

                normals[vertexIndex] = Vector3.forward;
                colors[vertexIndex] = Color.white;

                // Both branches of each test below turn the negated sine and cosine into 0.5 +
                // 0.5*sin and 0.5 + 0.5*cos, fitting the unit circle into the texture square. At
                // 90 degrees, x goes from -1 to 1 and y to about 0.5.
                uv[vertexIndex] = new Vector2(-pAngleX, -pAngleY);

                if (uv[vertexIndex].x < 0)
                {
                    uv[vertexIndex].x = uv[vertexIndex].x / -2.0f + 0.5f;
                }
                else if (uv[vertexIndex].x > 0)
                {
                    uv[vertexIndex].x = (uv[vertexIndex].x - 1) / -2.0f;
                }

                if (uv[vertexIndex].y > 0)
                {
                    uv[vertexIndex].y = (uv[vertexIndex].y - 1) / -2.0f;
                }
                else if (uv[vertexIndex].y < 0)
                {
                    uv[vertexIndex].y = uv[vertexIndex].y / -2.0f + 0.5f;
                }
            }

            // piecesの数から三角形の数を決める
            int[] triangles = new int[pieces * 3];

            // Piece k is the triangle (centre, k+1, k+2). The last piece's third index would be
            // pieces+1, one past the final vertex, so it is rewritten after the loop.
            for (uint pieceCount = 0; pieceCount < pieces; pieceCount++)
            {
                int index = (int)pieceCount * 3;

                triangles[index] = 0;
                triangles[index + 1] = (int)(pieceCount + 1);
                triangles[index + 2] = (int)(pieceCount + 2);
            }

            // Closes the fan back onto vertex 1; with pieces 4, the last triangle becomes (0,4,1).
            triangles[pieces * 3 - 1] = 1;


            // 三角形の数だけ
            Mesh mesh = new Mesh();
            mesh.name = "mesh";
            mesh.vertices = vertices;
            mesh.normals = normals;
            mesh.uv = uv;
            mesh.triangles = triangles;

            if (isHaveColour)
            {
                mesh.colors = colors;
            }

            mesh.RecalculateBounds();

            vertices = null;
            normals = null;
            colors = null;
            uv = null;
            triangles = null;

            return mesh;
        }

        // uv座標の配列を作る
        public static Vector2[] GetTileUVArray(Vector2 tileSize, int tileIndex)
        {
            // (1, 1)の場合のみ全体表示用
            if (Vector2.one == tileSize)
            {
                // A 1 by 1 grid always shows the whole texture, whatever index is passed.
                tileIndex = 0;
            }

            // タイル座標を求める
            Vector2 tilePos = Vector2.zero;
            // tileSize counts columns and rows, and the index runs left to right starting from the
            // top row. The division is an integer one, so a tileSize.x below 1 truncates to 0 and
            // throws. Example: grid (4,2) with index 5 gives column 1, row 1.
            tilePos.y = tileIndex / (int)tileSize.x;
            tilePos.x = tileIndex - (tilePos.y * (int)tileSize.x);

            // UV変換で使うタイルサイズ
            Vector2 scale = Math.Divide(1.0f, tileSize);

            // テクスチャ座標
            Vector2 offset = new Vector2(scale.x * tilePos.x, -scale.y * tilePos.y);

            // 最終的に使うUV座標
            Vector2[] uv = new Vector2[0x4];
            // Continuing the example, scale (0.25,0.5) and offset (0.25,-0.5) give (0.25,0.5),
            // (0.5,0.5), (0.25,0) and (0.5,0), in the quad's vertex order.
            uv[0] = new Vector2(0.0f, 1.0f) + offset;
            uv[1] = new Vector2(scale.x, 1.0f) + offset;
            uv[2] = new Vector2(0.0f, 1.0f - scale.y) + offset;
            uv[3] = new Vector2(scale.x, 1.0f - scale.y) + offset;

            return uv;
        }

        // 1色全部が同じのカラー配列を作る
        public static Color[] GetColourArray(int arrayLength, Color color)
        {
            // A zero length gives an empty array, and a negative length throws when allocating.
            // Each element gets its own copy of the colour's four channels.
            Color[] colorArray = new Color[arrayLength];

            for (int i = 0; i < arrayLength; i++)
            {
                colorArray[i] = new Color(color.r, color.g, color.b, color.a);
            }

            return colorArray;
        }
    }
