/*
 * Draws lines, squares and circles with immediate-mode GL. Initialise builds a vertex-colour
 * material from inline ShaderLab with depth writes off and alpha blending, activates its first
 * pass and stores the screen aspect ratio. The draw methods only emit GL.Vertex calls, so callers
 * wrap them in GL.Begin/GL.End with a primitive mode that fits each vertex pattern. Circle radii
 * are divided by screen height and x by the aspect ratio, which suits a 0..1 viewport space.
 */
using UnityEngine;

public static class GLDrawer
{
    private static Material _lineMaterial;

    private static float _aspectRatio = 1;

    //////////////////////////////////////////////////////////////////////
    #region 외부 함수
    //////////////////////////////////////////////////////////////////////
    public static void Initialise()
    {
        if (!_lineMaterial)
        {
            _lineMaterial = new Material("Shader \"ixraLor/GL\" {" +
                "    SubShader {" +
                "         Pass {" +
                "             ZWrite off" +
                "            Blend SrcAlpha OneMinusSrcAlpha" +
                "            Colormask RGBA" +
                "            Lighting Off" +
                "            BindChannels {" +
                "              Bind \"vertex\", vertex" +
                "              Bind \"color\", color}" +
                " } } }");
            // Hides the generated material and shader from the hierarchy and keeps them from being
            // saved with a scene.
            _lineMaterial.hideFlags = HideFlags.HideAndDontSave;
            _lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
        }

        // The pass must be active before vertices are sent, so Initialise runs before each drawing
        // batch; it also picks up a new aspect ratio after a resize.
        _lineMaterial.SetPass(0);

        _aspectRatio = (float)Screen.width / (float)Screen.height;
    }

    public static void DrawLine(Vector3 begin, Vector3 end)
    {
        GL.Vertex(begin);
        GL.Vertex(end);
    }

    public static void DrawSquare(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
    {
        GL.Vertex(p0);
        GL.Vertex(p1);
        GL.Vertex(p2);
        GL.Vertex(p3);
        // Repeating p0 closes the outline when drawn as a line strip.
        GL.Vertex(p0);
    }

    public static void DrawCircle(Vector3 point, int divide, float radius)
    {
        // Converts a pixel radius into a fraction of screen height. For example, 100 px on a
        // 1080-pixel-high screen gives about 0.093.
        radius /= Screen.height;
        float deg = 360f / divide;
        float angle = 0;
        Vector3 p = Vector3.up * radius;
        Vector3 result = Vector3.zero;

        // Each step emits both ends of one segment, so the output suits GL.LINES. With divide = 4
        // the points sit at 0°, 90°, 180° and 270°.
        for(float i = 0; i < divide; i++)
        {
            angle = deg * i * Mathf.Deg2Rad;

            // This rotates the up vector by angle. Dividing x by the aspect ratio keeps the circle
            // round, since y is scaled by height.
            result.x = (p.x * Mathf.Cos(angle) - p.y * Mathf.Sin(angle)) / _aspectRatio;
            result.y = (p.x * Mathf.Sin(angle) + p.y * Mathf.Cos(angle));
            result.z = 0;
            result += point;
            GL.Vertex(result);

            angle = deg * (i + 1) * Mathf.Deg2Rad;

            result.x = (p.x * Mathf.Cos(angle) - p.y * Mathf.Sin(angle)) / _aspectRatio;
            result.y = (p.x * Mathf.Sin(angle) + p.y * Mathf.Cos(angle));
            result.z = 0;
            result += point;
            GL.Vertex(result);
        }
    }

    public static void DrawDottedCircle(Vector3 point, int divide, float radius)
    {
        radius /= Screen.height;
        float deg = 360f / divide;
        float angle = 0;
        Vector3 p = Vector3.up * radius;
        Vector3 result = Vector3.zero;

        for (float i = 0; i < divide; i++)
        {
            angle = deg * i * Mathf.Deg2Rad;

            result.x = (p.x * Mathf.Cos(angle) - p.y * Mathf.Sin(angle)) / _aspectRatio;
            result.y = (p.x * Mathf.Sin(angle) + p.y * Mathf.Cos(angle));
            result.z = 0;
            result += point;
            // One vertex per step, so under GL.LINES consecutive pairs form dashes with gaps
            // between them.
            GL.Vertex(result);
        }
        // An odd divide leaves one unpaired vertex, so the last point is sent again to complete
        // the pair.
        if (divide % 2 != 0)
        {
            GL.Vertex(result);
        }

    }
    //////////////////////////////////////////////////////////////////////
    #endregion
    //////////////////////////////////////////////////////////////////////
}
