/*
 * Stateless static helpers: Bézier points of degree two, three and four in Bernstein form, a yarn
 * diameter from denier and filament count, and integer gcd and lcd, where lcd divides by gcd.
 */
using UnityEngine;

//모든 메서드들은 가능한 public static 으로 선언한다.
public class DRMath : MonoBehaviour
{

    /// <summary>
    /// Weights 1, 4, 6, 4, 1 multiply the powers of t and i = 1 - t, and t is not clamped. At t =
    /// 0.5 each product is 1/16, giving (p0 + 4p1 + 6p2 + 4p3 + p4) / 16.
    /// </summary>
    public static Vector3 CalculatePentaBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4)
    {
        float exptt = t * t;
        float expttt = exptt * t;
        float exptttt = expttt * t;

        float i = 1 - t;
        float expii = i * i;
        float expiii = expii * i;
        float expiiii = expiii * i;

        return expiiii * p0 + 4 * expiii * t * p1 + 6 * expii * exptt * p2 + 4 * i * expttt * p3 + exptttt * p4;
    }

    /// <summary>
    /// Uses weights 1, 3, 3, 1, so t = 0 returns p0 and t = 1 returns p3.
    /// </summary>
    public static Vector3 CalculateCubicBezierPoint(float t, Vector3 p0, Vector3 p1,
        Vector3 p2, Vector3 p3)
    {
        float pow1p = 1 - t;
        float powtt = t * t;
        float pow1pp = pow1p * pow1p;
        float pow1ppp = pow1pp * pow1p;
        float powttt = powtt * t;


        return pow1ppp * p0 + 3 * pow1pp * t * p1 +
            3 * pow1p * powtt * p2 + powttt * p3;
    }

    public static Vector3 CalculateQuadraticBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2)
    {
        float pow1p = 1 - t;
        float powtt = t * t;
        return pow1p * pow1p * p0 + 2 * pow1p * t * p1 + powtt * p2;
    }

    public static Vector3[] CalculateNurbsPoint(Vector3 p0, Vector3 p1)
    {
        return new Vector3[] { p0, new Vector3(), new Vector3(), p1 };
    }

    public static float DenierToDiameter(float denier, int filament)
    {
        float PI = 3.14f;
        float em = 9000f;//必要な時のみ入力、ヤーンに関するパラメータ
        float kappa = 1.38f;//必要な時のみ入力、ヤーンに関するパラメータ
        float F;
        //フィラメント数から繊維間の間隙の比率を求める
        F = Mathf.Log(filament);
        if (F < 0)
            F = 0;

        // With 10 filaments, ln 10 ≈ 2.30, so F ≈ 8.91.
        F = 2 + 3 * F;

        return 2 * Mathf.Sqrt(denier * F / (kappa * PI * em * 100));//単位mm
    }

    /// <summary>
    /// Returns -1 when either input is not positive. Otherwise it returns a*b/gcd, so 4 and 6 give
    /// 24/2 = 12.
    /// </summary>
    public static int lcd(int a, int b)
    {
        if (a <= 0 || b <= 0) return -1;

        return a * b / gcd(a, b);
    }

    /// <summary>
    /// Uses Euclid's algorithm: (12, 18) steps to (18, 12), then (12, 6), then (6, 0), and returns
    /// 6.
    /// </summary>
    public static int gcd(int a, int b)
    {
        if (a <= 0 || b <= 0) return -1;
        int temp;
        while (b != 0)
        {
            temp = b;
            b = a % b;
            a = temp;
        }
        return a;
    }

}
