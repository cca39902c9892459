/*
 * Static maths helpers: signed angles and turn tests, per-component random values, and quadratic
 * Bezier interpolation for floats and each Unity vector, colour and quaternion type. Also a
 * sampled curve length, a lifted arc built on the Bezier, and per-component multiply, divide and
 * absolute-value helpers. Every typed Bezier overload applies the clamped float version to each
 * component separately. Parabola and QuadraticBezierCurvesLength both call the Vector3 overload,
 * and Geometry relies on Divide and Abs.
 */
using UnityEngine;


    public static class Math
    {

        // v0 から見てv1がどれくらい回っているのか
        public static float Angle(Vector3 v0, Vector3 v1, Vector3 up)
        {
            // Vector3.Angle is unsigned (0 to 180); the sign is positive when v0×v1 points along
            // up. Example: v0 (1,0,0), v1 (0,0,1) and up (0,1,0) give cross (0,-1,0), so -90. A
            // zero dot, as for opposite vectors, picks -1 and gives -180.
            return Vector3.Angle(v0, v1)
                * (Vector3.Dot(up, Vector3.Cross(v0, v1)) > 0.0f ? 1.0f : -1.0f);
        }

        // 2点間で内積をとって、次の線分が右に曲がるか左に曲がるか
        public static bool IsClockWise(Vector3 bv, Vector3 tv)
        {
            // (-bv.z, bv.y, bv.x) turns bv 90 degrees in the XZ plane, so (1,0,0) becomes (0,0,1).
            // A tv pointing away from that side, such as (0,0,-1), gives true. bv.y is copied
            // unchanged, so this is a pure side test only when y is zero.
            return Vector3.Dot(tv, new Vector3(-bv.z, bv.y, bv.x).normalized) < 0.0f;
        }

        // ランダム関係


        public static Vector2 RandomRange(Vector2 min, Vector2 max)
        {
            Vector2 result = Vector2.zero;

            // Each component is drawn on its own, with the float Range including both ends.
            result.x = UnityEngine.Random.Range(min.x, max.x);
            result.y = UnityEngine.Random.Range(min.y, max.y);

            return result;
        }

        public static Vector3 RandomRange(Vector3 min, Vector3 max)
        {
            Vector3 result = Vector3.zero;

            result.x = UnityEngine.Random.Range(min.x, max.x);
            result.y = UnityEngine.Random.Range(min.y, max.y);
            result.z = UnityEngine.Random.Range(min.z, max.z);

            return result;
        }

        public static Vector4 RandomRange(Vector4 min, Vector4 max)
        {
            Vector4 result = Vector4.zero;

            result.x = UnityEngine.Random.Range(min.x, max.x);
            result.y = UnityEngine.Random.Range(min.y, max.y);
            result.z = UnityEngine.Random.Range(min.z, max.z);
            result.w = UnityEngine.Random.Range(min.w, max.w);

            return result;
        }

        public static Quaternion RandomRange(Quaternion min, Quaternion max)
        {
            Quaternion result = Quaternion.identity;

            // Components are drawn independently and not renormalised, so the result is generally
            // not a unit quaternion.
            result.x = UnityEngine.Random.Range(min.x, max.x);
            result.y = UnityEngine.Random.Range(min.y, max.y);
            result.z = UnityEngine.Random.Range(min.z, max.z);
            result.w = UnityEngine.Random.Range(min.w, max.w);

            return result;
        }

        // Colorの要素はそれぞれ範囲が0～1なのでそれに沿って設定する
        public static Color RandomRange(Color min, Color max)
        {
            Color result = Color.white;

            // Channels are taken as given; keeping min and max within 0 to 1 keeps the result
            // there.
            result.r = UnityEngine.Random.Range(min.r, max.r);
            result.g = UnityEngine.Random.Range(min.g, max.g);
            result.b = UnityEngine.Random.Range(min.b, max.b);
            result.a = UnityEngine.Random.Range(min.a, max.a);

            return result;
        }

        public static float QuadraticBezierCurves(float p0, float p1, float p2, float t)
        {
            // t is clamped to 0..1, and the end points are returned exactly at or beyond the ends.
            if (t <= 0)
            {
                return p0;
            }
            else if (t >= 1)
            {
                return p2;
            }

            // The nested form equals (1-t)²p0 + 2t(1-t)p1 + t²p2. For example, p0 0, p1 10, p2 0
            // at t 0.5 gives 5, half the control point's value.
            float invT = 1.0f - t;

            // ベジェ曲線の計算式
            return invT * (invT * p0 + t * p1) + t * (invT * p1 + t * p2);
        }

        // x, y座標での計算
        public static Vector2 QuadraticBezierCurves(Vector2 p0, Vector2 p1, Vector2 p2, float t)
        {
            float next_x = QuadraticBezierCurves(p0.x, p1.x, p2.x, t);
            float next_y = QuadraticBezierCurves(p0.y, p1.y, p2.y, t);

            return new Vector2(next_x, next_y);
        }

        // ベジェ曲線
        public static Vector3 QuadraticBezierCurves(Vector3 p0, Vector3 p1, Vector3 p2, float t)
        {
            float next_x = QuadraticBezierCurves(p0.x, p1.x, p2.x, t);
            float next_y = QuadraticBezierCurves(p0.y, p1.y, p2.y, t);
            float next_z = QuadraticBezierCurves(p0.z, p1.z, p2.z, t);

            return new Vector3(next_x, next_y, next_z);
        }

        // Vector4
        // Colorで使う場合の予備
        public static Vector4 QuadraticBezierCurves(Vector4 p0, Vector4 p1, Vector4 p2, float t)
        {
            float next_x = QuadraticBezierCurves(p0.x, p1.x, p2.x, t);
            float next_y = QuadraticBezierCurves(p0.y, p1.y, p2.y, t);
            float next_z = QuadraticBezierCurves(p0.z, p1.z, p2.z, t);
            float next_w = QuadraticBezierCurves(p0.w, p1.w, p2.w, t);

            return new Vector4(next_x, next_y, next_z, next_w);
        }

        // Quaternion
        public static Quaternion QuadraticBezierCurves(Quaternion p0, Quaternion p1, Quaternion p2, float t)
        {
            // Components are blended separately and not renormalised.
            float next_x = QuadraticBezierCurves(p0.x, p1.x, p2.x, t);
            float next_y = QuadraticBezierCurves(p0.y, p1.y, p2.y, t);
            float next_z = QuadraticBezierCurves(p0.z, p1.z, p2.z, t);
            float next_w = QuadraticBezierCurves(p0.w, p1.w, p2.w, t);

            return new Quaternion(next_x, next_y, next_z, next_w);
        }

        // 色計算(簡易版)
        public static Color QuadraticBezierCurves(Color c0, Color c1, Color c2, float t)
        {
            float next_r = QuadraticBezierCurves(c0.r, c1.r, c2.r, t);
            float next_g = QuadraticBezierCurves(c0.g, c1.g, c2.g, t);
            float next_b = QuadraticBezierCurves(c0.b, c1.b, c2.b, t);
            float next_a = QuadraticBezierCurves(c0.a, c1.a, c2.a, t);

            return new Color(next_r, next_g, next_b, next_a);
        }

        // ベジェ曲線の長さを計算する
        public static float QuadraticBezierCurvesLength(Vector3 p0, Vector3 p1, Vector3 p2, int precision)
        {
            // 総数
            int totalDivide = precision * 2 + 1;

            // 進行度
            float divide = 1.0f / (precision * 2.0f);

            // 総数より2つ少ない
            Vector3[] calcPoints = new Vector3[totalDivide - 2];

            // ベジェ曲線計算
            for (int i = 0; i < calcPoints.Length; i++)
            {
                // With precision n, the curve is sampled at t = 1/(2n) up to (2n-1)/(2n), giving
                // 2n-1 inner points; precision 2 samples 0.25, 0.5 and 0.75. A precision below 1
                // makes a negative array size and throws.
                calcPoints[i] = QuadraticBezierCurves(p0, p1, p2, (i + 1) * divide);
            }

            // 距離の計算
            float length = 0.0f;

            // Sums the chords between inner points, then adds the two end chords from p0 and p2,
            // 2n chords in all. A chord never exceeds its arc, so the result is at most the true
            // length.
            for (int i = 0; i < calcPoints.Length - 1; i++)
            {
                length += Vector3.Distance(calcPoints[i], calcPoints[i + 1]);
            }

            length += Vector3.Distance(p0, calcPoints[0]);
            length += Vector3.Distance(p2, calcPoints[calcPoints.Length - 1]);

            return length;
        }

        // 放物線のようなもの
        // 機能美としてこっちのほうが合理的
        // @from, to XYZ
        // @height  描く放物線の高さ
        // @time    0～1
        // @weight  0～1 from とtoの間を基本とした0～1の比率。中間点
        public static Vector3 Parabola(Vector3 from, Vector3 to, float height, float time, float weight = 0.5f)
        {
            Vector3 vec = to - from;
            Vector3 point = from + vec * weight;  // 距離の0.5 つまり始点と終点の間
            Vector3 upVec = Vector3.up;

            // 高さが異なるなら、垂直方向を求める
            if (from.y != to.y)
            {
                // When the heights differ, up is replaced by the direction perpendicular to vec
                // within the vertical plane through it, so the arc leans with the slope. A
                // vertical vec makes the cross zero, and normalized then gives zero lift.
                Vector3 cross = Vector3.Cross(upVec, vec);
                upVec = Vector3.Cross(vec, cross).normalized;
            }

            // Doubling the offset makes the curve's midpoint rise by exactly height when weight is
            // 0.5. Example: from (0,0,0), to (10,0,0), height 3 and time 0.5 give (5,3,0).
            point += upVec * height * 2.0f; // yが高くなるので、このような描き方に

            return QuadraticBezierCurves(from, point, to, time);
        }

        // 少数以下を返す
        public static float Frac(float f)
        {
            // Also works for negatives: -1.25 gives 0.75.
            return f - Mathf.Floor(f);
        }

        public static int Pow(int i, int p)
        {
            // p of 0 gives 1 and p of 1 gives i; a negative p skips the loop and returns i.
            // Pow(2,3) multiplies by 2 twice to reach 8, and the product wraps on overflow in an
            // unchecked context.
            if (p == 0)
            {
                return 1;
            }
            else if (p == 1)
            {
                return i;
            }

            int pow = i;

            for (int powNum = 1; powNum < p; powNum++)
            {
                pow *= i;
            }

            return pow;
        }

        // 線形計算(単位)の乗算
        public static Vector2 Multiply(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x * b.x, a.y * b.y);
        }
        public static Vector3 Multiply(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }
        public static Vector3 Multiply(Vector3 a, Vector2 b)
        {
            // a.z passes through unscaled.
            return new Vector3(a.x * b.x, a.y * b.y, a.z);
        }
        public static Vector3 Multiply(Vector3 a, Vector3 b, Vector3 c)
        {
            return new Vector3(a.x * b.x * c.x, a.y * b.y * c.y, a.z * b.z * c.z);
        }

        // 線形計算のスカラ/ベクトル
        public static Vector3 Divide(float f, Vector3 v)
        {
            // A zero component in v gives an infinite result on that axis.
            return new Vector3(f / v.x, f / v.y, f / v.z);
        }

        // 線形計算の絶対値
        public static Vector2 Abs(Vector2 v)
        {
            // Negative components are negated, so (-2,3) becomes (2,3).
            return new Vector2(v.x > 0 ? v.x : v.x * -1.0f, v.y > 0 ? v.y : v.y * -1.0f);
        }
        public static Vector3 Abs(Vector3 v)
        {
            return new Vector3(v.x > 0 ? v.x : v.x * -1.0f, v.y > 0 ? v.y : v.y * -1.0f, v.z > 0 ? v.z : v.z * -1.0f);
        }
    }
