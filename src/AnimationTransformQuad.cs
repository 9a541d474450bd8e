/*
 * Maps a 2D point to a per-axis alpha around the centre of a quad whose five points are indexed by
 * eDir. On first read, boundMin and boundMax find the centre-relative rectangle that lies inside
 * both left, both right, both top and both bottom corners. CaclAnimationAlpha then divides an
 * offset by those extents.
 */
using DMSimpleJSON;
using UnityEngine;

[System.Serializable]
public class AnimationTransformQuad
{
    public string key;
    public Vector3[] coors = new Vector3[5];
    public Quaternion[] angles = new Quaternion[5];
    /// <summary>
    /// The bound is cached once x is nonzero, so coors must hold all five points before the first
    /// read. A bound whose x really is zero is recomputed on every read.
    /// </summary>
    Vector3 _boundMin = Vector3.zero;
    Vector3 _boundMax = Vector3.zero;
    public AnimationTransformQuad(string key)
    {
        this.key = key;
    }

    // -1 ~ 1
    public Vector2 CaclAnimationAlpha(Vector2 targetCoor)
    {
        Vector2 center = coors[4];
        targetCoor -= center;
        Vector2 am = DMPhysics.LimitRect(targetCoor, (Vector2)boundMin, (Vector2)boundMax);
        // Negative offsets divide by the distance to the lower bound and positive ones by the
        // upper. With boundMin (-2, -4), boundMax (2, 4) and a limited offset of (1, -2), the
        // result is (0.5, -0.5).
        am.x /= (am.x < 0) ? -boundMin.x : boundMax.x;
        am.y /= (am.y < 0) ? -boundMin.y : boundMax.y;
        return am;
    }

    public Vector3 boundMin
    {
        get
        {
            if (_boundMin.x == 0)
            {
                Vector3 center = coors[(int)eDir.Center];
                _boundMin = coors[(int)eDir.LeftBottom] - center;
                _boundMin.x = Mathf.Max(_boundMin.x, coors[(int)eDir.LeftTop].x - center.x);
                _boundMin.y = Mathf.Max(_boundMin.y, coors[(int)eDir.RightBottom].y - center.y);
            }
            return _boundMin;
        }
    }

    public Vector3 boundMax
    {
        get
        {
            if (_boundMax.x == 0)
            {
                Vector3 center = coors[(int)eDir.Center];
                _boundMax = coors[(int)eDir.RightTop] - center;
                _boundMax.x = Mathf.Min(_boundMax.x, coors[(int)eDir.RightBottom].x - center.x);
                _boundMax.y = Mathf.Min(_boundMax.y, coors[(int)eDir.LeftTop].y - center.y);
            }
            return _boundMax;
        }
    }

    public enum eDir
    {
        LeftTop,
        RightTop,
        RightBottom,
        LeftBottom,
        Center,
        Max
    }
}
