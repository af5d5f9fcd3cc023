using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "Vesmir" za scrollerem: spousta maleckych bilych hvezd, co plovou pomalu stranou.
/// Vyrabi se kodem (OnPopulateMesh) - neni potreba zadny asset/texture (volitelne lze
/// priradit vlastni texturu/sprite do StarTexture, co se pak kresli misto bileho).
///
/// Pouziti: dat na nejaky RectTransform (napr. panel) pod scroller.
/// Velikost plochy se bere z Canvasu (useCanvasSize) nebo z areaSize (default 1920x1080).
/// </summary>
[RequireComponent(typeof(CanvasRenderer))]
public class StarField : MaskableGraphic
{
    [Header("Pocet a velikost")]
    [SerializeField]
    private int starCount = 250;
    [SerializeField]
    private float minSize = 2f;
    [SerializeField]
    private float maxSize = 6f;
    [SerializeField]
    private Color starColor = Color.white;

    [Header("Vzhled")]
    [Tooltip("Volitelne - vlastni textura/sprite pro hvezdy (napr. hvezdicka misto ctverecku). Prazdne = bily ctverecek.")]
    [SerializeField]
    private Texture starTexture;

    [Header("Pohyb")]
    [SerializeField]
    private Vector2 direction = new Vector2(-1f, 0f); // default: doleva
    [SerializeField]
    private float minSpeed = 60f;
    [SerializeField]
    private float maxSpeed = 260f;

    [Header("Vlneni uhlu letu (volitelne, lze zapnout za behu treba pres DemoEventTimeline)")]
    [SerializeField]
    private bool angleBounceEnabled = false;
    [SerializeField]
    private DemoEasing.WaveMode angleBounceMode = DemoEasing.WaveMode.Bounce;
    [SerializeField]
    private float angleBounceAmplitudeDegrees = 25f;
    [SerializeField]
    private float angleBounceFrequency = 0.3f;

    [Header("Rozmery plochy")]
    [SerializeField]
    private bool useCanvasSize = true;
    [SerializeField]
    private Vector2 areaSize = new Vector2(1920f, 1080f);
    [SerializeField]
    private float edgeMargin = 200f;

    // Normalizovany smer letu hvezd - odvozuje se z direction v Rebuild().
    private Vector2 _dir;
    /// <summary>
    /// Parallel per-star arrays, always reallocated together in Rebuild, so their lengths match
    /// starCount.
    /// </summary>
    private Vector2[] _positions;
    private float[] _speeds;
    private float[] _sizes;
    private RectTransform _canvasRect;
    private bool _dirty;
    // "Vlneni uhlu letu" (angleBounceEnabled): vlastni cas startu (reset pres SetAngleBounceEnabled),
    // smer letu se pak dynamicky otaci o (bounce - initialOffset) stupnu - puvodni smer (_dir) se nemeni.
    private float _angleBounceStartTime;
    private float _angleBounceInitialOffset;
    private bool _angleBounceInitialCaptured;

    public override Texture mainTexture
    {
        get
        {
            // The white texture is the fallback, so vertex colour alone gives solid starColor
            // squares.
            return starTexture != null ? starTexture : Graphic.s_WhiteTexture;
        }
    }

    private Vector2 CurrentAreaSize
    {
        get
        {
            // Canvas size is used only when Awake found a Canvas; otherwise areaSize applies.
            if (useCanvasSize && _canvasRect != null)
            {
                return _canvasRect.rect.size;
            }
            return areaSize;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        Canvas canvas = GetComponentInParent<Canvas>();
        if (canvas == null)
        {
            Debug.LogError("[StarField] Objekt '" + name + "' NENI pod zadnym Canvasem!");
        }
        else
        {
            _canvasRect = canvas.GetComponent<RectTransform>();
        }

        // hvezdy jsou jen dekorace - raycastTarget vypnuty, at neblokuji klikani na scroller
        raycastTarget = false;
        // Runs after _canvasRect is set, so the first positions already use the canvas size.
        Rebuild();
    }

    /// <summary>
    /// Raises only the top speed, then rebuilds the whole field on the next Update. Every star gets
    /// a new size, speed and random position.
    /// </summary>
    public void AddSpeed(float speed)
    {
        maxSpeed += speed;
        _dirty = true;
    }

    public void SetAngleBounceEnabled(bool enabled)
    {
        angleBounceEnabled = enabled;
        // Restarts the wave clock and re-captures the initial offset, so toggling never makes the
        // flight angle jump.
        _angleBounceStartTime = Time.time;
        _angleBounceInitialCaptured = false;
    }

    private void Rebuild()
    {
        // A near-zero direction falls back to left. Normalizing keeps speeds in pixels per second
        // whatever the length of direction.
        _dir = direction.sqrMagnitude > 0.0001f ? direction.normalized : Vector2.left;
        starCount = Mathf.Max(0, starCount);
        _positions = new Vector2[starCount];
        _speeds = new float[starCount];
        _sizes = new float[starCount];
        for (int i = 0; i < starCount; i++)
        {
            float size = Random.Range(minSize, maxSize);
            _sizes[i] = size;
            // vetsi hvezda = rychlejsi
            _speeds[i] = Mathf.Lerp(minSpeed, maxSpeed, Mathf.InverseLerp(minSize, maxSize, size));
            _positions[i] = RandomPositionInArea();
        }
        SetVerticesDirty();
    }

    private Vector2 GetEffectiveDirection()
    {
        if (!angleBounceEnabled)
        {
            return _dir;
        }
        float elapsed = Time.time - _angleBounceStartTime;
        float bounce = DemoEasing.Evaluate(angleBounceMode, elapsed, angleBounceFrequency, angleBounceAmplitudeDegrees, 0f);
        // The first sample is taken as zero, so the rotation starts from the plain direction even
        // if the wave does not start at zero.
        if (!_angleBounceInitialCaptured)
        {
            _angleBounceInitialOffset = bounce;
            _angleBounceInitialCaptured = true;
        }
        float degreeOffset = bounce - _angleBounceInitialOffset;
        float rad = degreeOffset * Mathf.Deg2Rad;
        float cosR = Mathf.Cos(rad);
        float sinR = Mathf.Sin(rad);
        // Rotates _dir counterclockwise by degreeOffset, keeping its unit length.
        return new Vector2(_dir.x * cosR - _dir.y * sinR, _dir.x * sinR + _dir.y * cosR);
    }

    private void Update()
    {
        // Stars are frozen in edit mode.
        if (!Application.isPlaying)
        {
            return;
        }

        // A rebuild frame skips movement, because the positions were just regenerated.
        if (_dirty)
        {
            _dirty = false;
            Rebuild();
            return;
        }

        if (_positions == null)
        {
            return;
        }

        Vector2 area = CurrentAreaSize;
        float dt = Time.deltaTime;
        // Hvezdy se na kazdem snimku posouvaji ve smeru GetEffectiveDirection() - obycejny smer
        // nebo smer otoceny o vlneni uhlu letu (angleBounceEnabled).
        Vector2 moveDir = GetEffectiveDirection();
        for (int i = 0; i < _positions.Length; i++)
        {
            _positions[i] += moveDir * _speeds[i] * dt;
            if (IsOutsideArea(_positions[i], area))
            {
                _positions[i] = RespawnPosition(area);
            }
        }
        SetVerticesDirty();
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
        if (_positions == null)
        {
            return;
        }
        Color32 color = starColor;
        for (int i = 0; i < _positions.Length; i++)
        {
            float half = _sizes[i] * 0.5f;
            Vector2 p = _positions[i];
            // Each star is a quad with vertices idx..idx+3 and triangles 0-1-2 and 2-3-0. The UVs
            // span the whole starTexture.
            int idx = vh.currentVertCount;
            vh.AddVert(new Vector3(p.x - half, p.y - half), color, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(p.x - half, p.y + half), color, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(p.x + half, p.y + half), color, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(p.x + half, p.y - half), color, new Vector2(1f, 0f));
            vh.AddTriangle(idx, idx + 1, idx + 2);
            vh.AddTriangle(idx + 2, idx + 3, idx);
        }
    }

    private Vector2 RandomPositionInArea()
    {
        Vector2 area = CurrentAreaSize;
        // The margin lets stars exist just outside the visible area, so they drift in instead of
        // popping up.
        float halfW = area.x * 0.5f + edgeMargin;
        float halfH = area.y * 0.5f + edgeMargin;
        return new Vector2(
            Random.Range(-halfW, halfW),
            Random.Range(-halfH, halfH)
        );
    }

    private bool IsOutsideArea(Vector2 pos, Vector2 area)
    {
        // These are the same bounds as RandomPositionInArea. The strict > keeps a star placed
        // exactly on the edge by RespawnPosition from respawning at once.
        return Mathf.Abs(pos.x) > area.x * 0.5f + edgeMargin
               || Mathf.Abs(pos.y) > area.y * 0.5f + edgeMargin;
    }

    /// <summary>
    /// Hvezda, co vyjela z hranice - objevi se na protilehlem (proti smeru pohybu) okraji
    /// plochy, ne nahodne uprostred. Je jedno, v jakem smeru hvezdy letí.
    /// </summary>
    private Vector2 RespawnPosition(Vector2 area)
    {
        float halfW = area.x * 0.5f + edgeMargin;
        float halfH = area.y * 0.5f + edgeMargin;
        // Enters on the side opposite travel: dir.x < 0 gives x = +halfW.
        float enterX = -Mathf.Sign(_dir.x) * halfW;
        float enterY = -Mathf.Sign(_dir.y) * halfH;
        // A component under 0.01 counts as no movement on that axis, so the star is placed
        // randomly along it.
        float x = Mathf.Abs(_dir.x) > 0.01f ? enterX : Random.Range(-halfW, halfW);
        float y = Mathf.Abs(_dir.y) > 0.01f ? enterY : Random.Range(-halfH, halfH);
        // Sikmy smer: hvezda vstoupi jen jednim z obou okraju (podle toho, kolik hvezd jim proleti), podel nej nahodne - ne v rohu.
        if (Mathf.Abs(_dir.x) > 0.01f && Mathf.Abs(_dir.y) > 0.01f)
        {
            // Edges are weighted by how much flow crosses them. For dir (-0.8, -0.6), halfW 1160
            // and halfH 740, the side gets 592 and the top/bottom gets 696, so about 46% of stars
            // enter from the side.
            float throughSide = Mathf.Abs(_dir.x) * halfH;
            if (Random.Range(0f, throughSide + Mathf.Abs(_dir.y) * halfW) < throughSide)
            {
                y = Random.Range(-halfH, halfH);
            }
            else
            {
                x = Random.Range(-halfW, halfW);
            }
        }
        return new Vector2(x, y);
    }
}
