/*
 * Draws debug circles with Debug.DrawLine, using sine and cosine tables for each whole degree that
 * the first draw call fills through init. Circles lie in the XZ plane, or in a rotated local YZ
 * plane for the ZY variants.
 */
using UnityEngine;

public class Circles {
    /// <summary>
    /// Index i holds the value for i degrees, 0 through 359.
    /// </summary>
    public static float[] cs = new float[360];
    public static float[] sn = new float[360];
    public static bool initComp = false;
    public static void init() {
        for(int i=0;i!=360;++i) {
            cs[i] = Mathf.Cos(i*Mathf.Deg2Rad);
            sn[i] = Mathf.Sin(i*Mathf.Deg2Rad);            
        }
        initComp = true;
    }
    public static void drawCenterAndRadius(Vector3 c, float r, Color col) {        
        if (initComp == false) init();
        Vector3 prec = new Vector3();
        // Joins 360 points with 359 segments; no segment links the last point back to the first.
        for (int i = 0; i != 360; ++i) {
            Vector3 act = c + new Vector3(cs[i] * r, 0, sn[i] * r);
            if(i!=0) Debug.DrawLine(prec, act, col);
            prec = act;
        }
    }

    /// <summary>
    /// x=0 y=r(cos), z=r(sen)
    /// </summary>
    public static void drawCenterAndRadiusZY(Quaternion q, Vector3 c, float r, float start,float stop, Color col) {
        if (initComp == false) init();
        Vector3 prec = new Vector3();
        int istop=(int)stop;
        for (int i = 0; i != 360; ++i) {
            // Wraps start+i into 0..359 even when negative: start -30 gives 330. Drawing ends at
            // whole degree stop, so start 350 and stop 10 cover 350 to 9; equal start and stop
            // draw nothing.
            int istart = ((int)(start+i)%360+360)%360;
            if (istart == istop) break;
            Vector3 first = new Vector3(cs[istart] * r,  sn[istart] * r, 0);            
            Vector3 act = c + q*new Vector3(0,first.x, first.y);
            if (i != 0) Debug.DrawLine(prec, act, col);
            prec = act;
        }
    }
    public static void drawCenterAndRadiusZY(Quaternion q, Vector3 c, float r, Color col) {
        if (initComp == false) init();
        Vector3 prec = new Vector3();
        for (int i = 0; i != 360; ++i) {
            Vector3 first = new Vector3(cs[i] * r, sn[i] * r, 0);
            Vector3 act = c + q * new Vector3(0, first.x, first.y);
            if (i != 0) Debug.DrawLine(prec, act, col);
            prec = act;
        }
    }
    public static void drawPointTangentAngleAndRadius(Vector3 c, float a, float r, Color col) {
        Vector3 c1 = EulerUtils.getCenterOfXYCircle(c, a, r);
        Debug.DrawLine(c, c1, col);
        drawCenterAndRadius(c1, r, col);
    }
}
