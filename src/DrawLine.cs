/*
 * Draws a two-layer animated aiming line with Vectrosity from this object toward the touch point.
 * The line stops at a bubble or the top, or bounces once off a side wall, and is capped at
 * totalLength. Each frame Update circle-casts along the aim and fills four shared screen points:
 * start, first hit, bounce midpoint and bounce end. It then sets the middle segment's width and
 * redraws both lines with scrolling textures. Particle groups mark the root, the bounce and the
 * tip. Callers enable it with ActiveAimingLine; Init, SetLongLine and SetLineColor adjust walls,
 * length and look.
 */
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public class DrawLine : MonoBehaviour
{
    public Material lineMaterial;
    public Material lineMaterial_2;

    /// <summary>
    /// Widths in pixels for a screen baseScreenHeigh tall, scaled once in Start. Update reads index
    /// 1 for a bouncing line and index 2 for a straight one, so at least three entries are needed.
    /// </summary>
    public List<float> lineWidths = new List<float>();

    public List<float> lineWidths_2 = new List<float>();

    /// <summary>
    /// Maximum world-space lengths of the whole line, bounce included. Awake selects the short one.
    /// </summary>
    public float totalShortLength;
    public float totalLongLength;
    /// <summary>
    /// Reference screen height for the widths. With a screen 1920 pixels tall and a base of 1280,
    /// every width is multiplied by 1.5.
    /// </summary>
    public float baseScreenHeigh;

    /// <summary>
    /// Overwritten on every cast hit: 0 when the previous first-hit point lies left of x = 0,
    /// otherwise 180.
    /// </summary>
    public float addAngle = 90f;

    public string bubbleCollider = "Bubble";
    public string borderCollider = "BorderCollider";
    public string topCollider = "TopCollider";

    public Transform leftCollider;
    public Transform rightCollider;

    /// <summary>
    /// Radius of both circle casts, so the line stops where something that wide would first touch.
    /// </summary>
    public float raycastRadius = 0.05f;

    public GameObject rootLineParticle;
    public GameObject reflectLineParticle;
    public GameObject topLineParticle;

    public Color[] effectColors;

    public Texture[] line1Textures;
    public Texture[] line2Textures;

    #region Private attributes



    float totalLength;

    Color col;

    /// <summary>
    /// The four screen-space points that both lines read from.
    /// </summary>
    List<Vector2> points = new List<Vector2>();

    Vector3 lastMousePos;

    /// <summary>
    /// World-space points: the start, the first hit (or the capped tip), and either the tip again
    /// or the bounce direction vector.
    /// </summary>
    public static Vector2[] waypoints = new Vector2[3];

    Vector3 touchPos;

    /// <summary>
    /// True when the aim point has not moved since the previous frame.
    /// </summary>
    bool startAnim = false;
    float currentLength;

    /// <summary>
    /// Working copies of the widths. Update changes only index 1, the segment from points[1] to
    /// points[2].
    /// </summary>
    List<float> currentLineWidths = new List<float>();

    List<float> currentLineWidths_2 = new List<float>();

    float canvasScale = 0;

    bool draw;

    /// <summary>
    /// When set, the aim point is mirrored through this object, so dragging away points the line
    /// the opposite way.
    /// </summary>
    bool isSymmetricPoint;
    bool forceFollowPoint;

    ParticleSystem[] rootLineParticleEffects;
    ParticleSystem[] reflectLineParticleEffects;
    ParticleSystem[] topLineParticleEffects;

    #endregion

    public static DrawLine instance = null;

    #region

    VectorLine myLine;
    VectorLine myLine_2;

    #endregion
    // Use this for initialization
    void Awake()
    {
        instance = this;


        // SetLineColor indexes elements 0 and 1 of each array, so every particle group needs at
        // least two ParticleSystems among its children.
        rootLineParticleEffects = rootLineParticle.GetComponentsInChildren<ParticleSystem>();
        reflectLineParticleEffects = reflectLineParticle.GetComponentsInChildren<ParticleSystem>();
        topLineParticleEffects = topLineParticle.GetComponentsInChildren<ParticleSystem>();
        totalLength = totalShortLength;
    }

    void Start()
    {

        // Scale factor for the widths. It is applied once, so calling Start again would scale them
        // twice.
        float currentWidth = Screen.height / baseScreenHeigh;

        for (int i = 0; i < lineWidths.Count; i++)
        {
            lineWidths[i] = lineWidths[i] * currentWidth;
        }

        for (int i = 0; i < lineWidths_2.Count; i++)
        {
            lineWidths_2[i] = lineWidths_2[i] * currentWidth;
        }

        // Gives waypoints a valid start and a point 5 units up before the first Update runs.
        waypoints[0] = transform.position;
        waypoints[1] = transform.position + Vector3.up * 5f;

        currentLineWidths.AddRange(lineWidths);
        currentLineWidths_2.AddRange(lineWidths_2);

        // Both lines use the same points list, so Update only has to rewrite points and redraw.
        myLine = new VectorLine("MyLine", points, currentLineWidths[0]);
        myLine.material = lineMaterial;
        myLine.textureScale = 3;
        // lineType = LineType.Points; will replace the line with 3d objects at each specified point, and maxWeldDistance becomes the line spacing.
        myLine.lineType = LineType.Continuous;
        myLine.smoothWidth = true;
        myLine_2 = new VectorLine("MyLine_2", points, currentLineWidths_2[0]);
        myLine_2.material = lineMaterial_2;
        myLine_2.textureScale = 3;
        // lineType = LineType.Points; will replace the line with 3d objects at each specified point, and maxWeldDistance becomes the line spacing.
        myLine_2.lineType = LineType.Continuous;
        myLine_2.smoothWidth = true;
        // If the canvas' Render Mode is Overlay (any other mode will work OK)
        VectorLine.SetCanvasCamera(Camera.main);
        // Assuming overlay, set the line behind all UI elements in the canvas
        VectorLine.canvas.sortingLayerName = "Default";
        // Sorting order 4 on the Default layer places the lines relative to other canvases;
        // SetLineSortingOrder changes it later.
        VectorLine.canvas.sortingOrder = 4;
        // Four points make three segments, matching the three widths passed to SetWidths.
        points.Add(Vector2.zero);
        points.Add(Vector2.zero);
        points.Add(Vector2.zero);
        points.Add(Vector2.zero);
        myLine.Draw();
        myLine_2.Draw();
        // Resets the line transforms so screen points map straight onto the canvas.
        myLine.rectTransform.localScale = Vector3.one;
        myLine.rectTransform.anchoredPosition3D = Vector3.zero;
        myLine.SetWidths(currentLineWidths);

        myLine_2.rectTransform.localScale = Vector3.one;
        myLine_2.rectTransform.anchoredPosition3D = Vector3.zero;
        myLine_2.SetWidths(currentLineWidths_2);
        // Particles stay hidden until aiming starts.
        DisableAllParticle();

    }

    public void Init()
    {
        // Moves both side walls inward by half a bubble radius plus a small margin. Each call
        // shifts them again, so it must run only once per layout.
        leftCollider.localPosition += new Vector3(GameManager.BUBBLE_RADIUS / 2 + 0.001f, 0, 0);
        rightCollider.localPosition -= new Vector3(GameManager.BUBBLE_RADIUS / 2 + 0.001f, 0, 0);

    }

    /// <summary>
    /// Turning the line off only clears draw; the next Update then hides the canvas and the
    /// particles, while the GameObject stays active.
    /// </summary>
    public void ActiveAimingLine(bool active, Vector3 touchPos, bool isSymmetric = false, bool forceFollowPoint = false)
    {
        if (active)
        {
            gameObject.SetActive(true);
        }
        draw = active;
        this.touchPos = touchPos;
        isSymmetricPoint = isSymmetric;
        this.forceFollowPoint = forceFollowPoint;
    }

    public void SetLongLine()
    {
        // Only Awake sets the short length, so the long length stays in place from here on.
        totalLength = totalLongLength;
    }

    public void SetLineSortingOrder(int layerIndex)
    {
        VectorLine.canvas.sortingOrder = layerIndex;
        myLine.Draw();
        myLine_2.Draw();
    }

    public void SetLineColor(int color)
    {
        Color effectColor = Color.white;
        // Colors 0 to 4 use their own textures and particle color. Higher values fall back to the
        // last textures and a white effect.
        if (color < 5)
        {
            lineMaterial.mainTexture = line1Textures[color];
            lineMaterial_2.mainTexture = line2Textures[color];
            effectColor = effectColors[color];
        }
        else
        {
            lineMaterial.mainTexture = line1Textures[line1Textures.Length - 1];
            lineMaterial_2.mainTexture = line2Textures[line1Textures.Length - 1];
        }

        rootLineParticleEffects[0].startColor = effectColor;
        reflectLineParticleEffects[0].startColor = effectColor;
        topLineParticleEffects[0].startColor = effectColor;

        // The second system in each group gets the same color at 30% alpha.
        effectColor.a = 0.3f;
        rootLineParticleEffects[1].startColor = effectColor;
        reflectLineParticleEffects[1].startColor = effectColor;
        topLineParticleEffects[1].startColor = effectColor;
    }

    // Update is called once per frame
    void Update()
    {
        if (draw)
        {
            // Brings back the canvas that the not-drawing branch hides.
            if (!VectorLine.canvas.gameObject.activeInHierarchy)
            {
                VectorLine.canvas.gameObject.SetActive(true);
            }

            Vector3 mousePos = Vector3.zero;

            // A forced point is expected in world space already; the mouse position is converted
            // from screen space.
            if (forceFollowPoint)
            {
                mousePos = touchPos;
            }
            else
            {
                mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            }

            // Flattens the aim point onto this object's plane so distances and directions stay
            // two-dimensional.
            mousePos.z = transform.position.z;
            if (isSymmetricPoint)
            {
                var radius = Vector3.Distance(mousePos, transform.position);
                // Moves twice the radius from the touch point toward this object, which mirrors
                // it. For example, with this object at (0,0) and a touch at (1,-2), the result is
                // (-1,2).
                mousePos = GetPointDistanceFromObject(radius * 2, mousePos, transform.position);
            }
            if (lastMousePos == mousePos)
            {
                startAnim = true;
            }
            else
            {
                startAnim = false;
            }

            lastMousePos = mousePos;




            // points[0] follows this object in screen space every frame.
            points[0] = Camera.main.WorldToScreenPoint(transform.position);
            waypoints[0] = transform.position;
            // The hits come back nearest first, so the loop below handles the first thing that
            // counts. When nothing is hit, the loop does not run and the points keep last frame's
            // values.
            RaycastHit2D[] hits = Physics2D.CircleCastAll(waypoints[0], raycastRadius, ((Vector2)mousePos - waypoints[0]).normalized, 100f);

            foreach (RaycastHit2D hit in hits)
            {
                Vector2 hitPoint = hit.point;
                // This uses the previous frame's first-hit x to tell the left wall from the right
                // wall.
                if (waypoints[1].x < 0)
                {
                    addAngle = 0;
                }
                else
                {
                    addAngle = 180;
                }

                if (hit.collider.gameObject.layer == LayerMask.NameToLayer(borderCollider))
                {
                    waypoints[1] = hitPoint;
                    waypoints[2] = hitPoint;
                    points[1] = Camera.main.WorldToScreenPoint(hitPoint);
                    currentLength = Vector2.Distance(waypoints[0], waypoints[1]);
                    // When the wall is farther than the line may reach, the line is cut to a
                    // straight one of totalLength. For example, with a limit of 6 and a wall 8
                    // away, the tip sits 6 units along the aim, and points 1 to 3 collapse onto
                    // it.
                    if (currentLength >= totalLength)
                    {
                        waypoints[1] = waypoints[2] = GetPointDistanceFromObject(totalLength, waypoints[0], waypoints[1]);

                        points[2] = points[3] = points[1] = Camera.main.WorldToScreenPoint(waypoints[1]);
                        currentLineWidths[1] = lineWidths[2];
                        currentLineWidths_2[1] = lineWidths_2[2];
                        if (reflectLineParticle.activeInHierarchy)
                        {
                            reflectLineParticle.SetActive(false);
                        }
                        if (!topLineParticle.activeInHierarchy)
                        {
                            topLineParticle.SetActive(true);
                        }
                        topLineParticle.transform.position = new Vector3(waypoints[1].x, waypoints[1].y, 0);
                        topLineParticle.transform.LookAt(new Vector3(waypoints[0].x, waypoints[0].y, 0));
                        if (!rootLineParticle.activeInHierarchy)
                        {
                            rootLineParticle.SetActive(true);
                        }
                        rootLineParticle.transform.LookAt(new Vector3(waypoints[1].x, waypoints[1].y, 0));
                    }
                    else
                    {
                        // reflect
                        if (!reflectLineParticle.activeInHierarchy)
                        {
                            reflectLineParticle.SetActive(true);
                        }
                        // The bounce marker sits 0.1 units below the hit point.
                        reflectLineParticle.transform.position = new Vector3(waypoints[1].x, waypoints[1].y - 0.1f, 0);
                        // Đáy mép trái : Vector2.Angle(current - Waypoints[1], hitPoint - Vector2.up * 100-hitPoint)
                        //Đáy mép phải: Vector2.Angle(current - Waypoints[1], hitPoint - (hitPoint - Vector2.up * 100)) 
                        float angle = 0f;
                        // The second vector reduces to straight down, so this is the angle between
                        // the incoming ray, reversed, and down. On the right wall, the next line
                        // measures it from straight up instead.
                        angle = Vector2.Angle(waypoints[0] - waypoints[1], hitPoint - Vector2.up * 100 - hitPoint);
                        if (waypoints[1].x > 0)
                        {
                            angle = Vector2.Angle(waypoints[0] - waypoints[1], hitPoint - (hitPoint - Vector2.up * 100));
                        }
                        // Rotates a straight-up vector of length 100 clockwise by angle plus
                        // addAngle, giving the reflected direction. For example, from (0,-4) to a
                        // left-wall hit at (-3,0), the angle is 36.87 and the result is (60,80),
                        // which mirrors the incoming (3,4).
                        waypoints[2] = Quaternion.AngleAxis(angle + addAngle, Vector3.back) * (hitPoint - (hitPoint - Vector2.up * 100));

                        RaycastHit2D[] reflectHits = Physics2D.CircleCastAll(waypoints[1], raycastRadius, waypoints[2] - waypoints[1], 100f);

                        float reflectLength = 0f;
                        float maxReflectDistance = 100f;
                        // Finds the nearest other wall, the top, or a live bubble along the
                        // bounce. The length is capped at what is left of totalLength: with a
                        // limit of 6 and 5 already used, at most 1. If nothing qualifies,
                        // reflectLength stays 0 and the bounce ends at the wall.
                        foreach (RaycastHit2D reflectHit in reflectHits)
                        {

                            if (reflectHit.collider.gameObject.layer == LayerMask.NameToLayer(borderCollider) || reflectHit.collider.gameObject.layer == LayerMask.NameToLayer(topCollider))
                            {
                                // The cast starts on the wall just hit, so that wall is ignored.
                                if (reflectHit.collider.gameObject != hit.collider.gameObject)
                                {
                                    reflectLength = totalLength - currentLength;
                                    if (reflectLength > Vector2.Distance(hit.point, reflectHit.point))
                                    {
                                        reflectLength = Vector2.Distance(hit.point, reflectHit.point);
                                    }
                                    break;
                                }
                            }
                            if (reflectHit.collider.gameObject.layer == LayerMask.NameToLayer(bubbleCollider))
                            {
                                if (reflectHit.collider.gameObject != hit.collider.gameObject)
                                {
                                    // Bubbles flagged isKilled do not stop the line.
                                    if (reflectHit.collider.gameObject.GetComponent<Bubble>().isKilled)
                                    {
                                        continue;
                                    }
                                    reflectLength = Vector2.Distance(hit.point, reflectHit.point);
                                    if (reflectLength > totalLength - currentLength)
                                    {
                                        reflectLength = totalLength - currentLength;
                                    }
                                    break;
                                }
                            }
                        }


                        Vector2 reflectPos = GetPointDistanceFromObject(reflectLength, waypoints[1], waypoints[2]);
                        points[3] = Camera.main.WorldToScreenPoint(reflectPos);

                        // The midpoint splits the bounce into two segments, so width index 1
                        // applies to its first half.
                        Vector2 reflectMidPos = (waypoints[1] + reflectPos) / 2;
                        points[2] = Camera.main.WorldToScreenPoint(reflectMidPos);

                        currentLineWidths[1] = lineWidths[1];
                        currentLineWidths_2[1] = lineWidths_2[1];
                        if (!topLineParticle.activeInHierarchy)
                        {
                            topLineParticle.SetActive(true);
                        }
                        topLineParticle.transform.position = new Vector3(reflectPos.x, reflectPos.y, 0);
                        // The tip marker points back toward the wall hit.
                        topLineParticle.transform.LookAt(new Vector3(hitPoint.x, hitPoint.y, 0));

                        if (!rootLineParticle.activeInHierarchy)
                        {
                            rootLineParticle.SetActive(true);
                        }
                        rootLineParticle.transform.LookAt(new Vector3(waypoints[1].x, waypoints[1].y, 0));
                    }

                    break;
                }
                else if (hit.collider.gameObject.layer == LayerMask.NameToLayer(bubbleCollider) || hit.collider.gameObject.layer == LayerMask.NameToLayer(topCollider))
                {
                    // Killed bubbles are passed over so the cast can continue to what lies behind
                    // them.
                    if (hit.collider.gameObject.layer == LayerMask.NameToLayer(bubbleCollider) && (hit.collider.gameObject.GetComponent<Bubble>().isKilled))
                    {
                        continue;
                    }

                    waypoints[1] = hitPoint;
                    waypoints[2] = hitPoint;
                    currentLength = Vector2.Distance(waypoints[0], waypoints[1]);
                    if (currentLength >= totalLength)
                    {
                        waypoints[1] = waypoints[2] = GetPointDistanceFromObject(totalLength, waypoints[0], waypoints[1]);
                    }

                    points[1] = Camera.main.WorldToScreenPoint(waypoints[1]);
                    // With no bounce, points 1 to 3 coincide, so only the first segment is
                    // visible.
                    points[3] = points[2] = Camera.main.WorldToScreenPoint(waypoints[2]);
                    currentLineWidths[1] = lineWidths[2];
                    currentLineWidths_2[1] = lineWidths_2[2];
                    if (reflectLineParticle.activeInHierarchy)
                    {
                        reflectLineParticle.SetActive(false);
                    }
                    if (!topLineParticle.activeInHierarchy)
                    {
                        topLineParticle.SetActive(true);
                    }
                    topLineParticle.transform.position = new Vector3(waypoints[1].x, waypoints[1].y, 0);
                    topLineParticle.transform.LookAt(new Vector3(waypoints[0].x, waypoints[0].y, 0));

                    if (!rootLineParticle.activeInHierarchy)
                    {
                        rootLineParticle.SetActive(true);
                    }
                    rootLineParticle.transform.LookAt(new Vector3(waypoints[1].x, waypoints[1].y, 0));

                    break;
                }
                else if (hit.collider == null)
                {
                    // Places the tip a full totalLength along the aim direction.
                    waypoints[1] = waypoints[0] + ((Vector2)mousePos - waypoints[0]).normalized * totalLength;
                    waypoints[2] = waypoints[0] + ((Vector2)mousePos - waypoints[0]).normalized * totalLength;

                    points[1] = Camera.main.WorldToScreenPoint(waypoints[1]);
                    points[3] = points[2] = Camera.main.WorldToScreenPoint(waypoints[2]);
                    currentLineWidths[1] = lineWidths[2];
                    currentLineWidths_2[1] = lineWidths_2[2];
                    if (reflectLineParticle.activeInHierarchy)
                    {
                        reflectLineParticle.SetActive(false);
                    }
                    if (!topLineParticle.activeInHierarchy)
                    {
                        topLineParticle.SetActive(true);
                    }
                    topLineParticle.transform.position = new Vector3(waypoints[1].x, waypoints[1].y, 0);
                    topLineParticle.transform.LookAt(new Vector3(waypoints[0].x, waypoints[0].y, 0));

                    if (!rootLineParticle.activeInHierarchy)
                    {
                        rootLineParticle.SetActive(true);
                    }
                    rootLineParticle.transform.LookAt(new Vector3(waypoints[1].x, waypoints[1].y, 0));

                }

            }



            // anim
            myLine.textureOffset += -2.5f * Time.deltaTime;
            // Pushes this frame's width for the middle segment before redrawing.
            myLine.SetWidths(currentLineWidths);
            myLine.Draw();
            // The two layers scroll their textures at different speeds, 2.5 and 2 units per
            // second.
            myLine_2.textureOffset += -2f * Time.deltaTime;
            myLine_2.SetWidths(currentLineWidths_2);
            myLine_2.Draw();
        }
        else if (!draw)
        {
            if (VectorLine.canvas.gameObject.activeInHierarchy)
            {
                // Vectrosity's canvas is shared, so this hides every VectorLine drawn on it, not
                // only these two.
                VectorLine.canvas.gameObject.SetActive(false);
            }
            DisableAllParticle();
        }

    }
    #region Line Render

    /// <summary>
    /// Return point from sourcePoint with distance, direction point to target point
    /// </summary>
    Vector2 GetPointDistanceFromObject(float distanceFromStart, Vector2 startPoint, Vector2 endPoint)
    {
        // Steps distanceFromStart along the direction from start to end. For example, a distance
        // of 2 from (0,0) toward (3,4) gives (1.2,1.6). If both points are equal, the direction is
        // zero and start is returned.
        Vector2 diff = endPoint - startPoint;
        Vector2 dir = diff.normalized * distanceFromStart;
        Vector2 pos = startPoint + dir;
        return pos;
    }

    private void DisableAllParticle()
    {
        if (reflectLineParticle.activeInHierarchy)
        {
            reflectLineParticle.SetActive(false);
        }
        if (rootLineParticle.activeInHierarchy)
        {
            rootLineParticle.SetActive(false);
        }
        if (topLineParticle.activeInHierarchy)
        {
            topLineParticle.SetActive(false);
        }
    }
    #endregion

    #region Properties
    /// <summary>
    /// Setting this has the same effect on drawing as ActiveAimingLine, but it does not activate
    /// the GameObject.
    /// </summary>
    public bool Draw
    {
        get
        {
            return draw;
        }

        set
        {
            draw = value;
        }
    }

    /// <summary>
    /// Read by Update only when forceFollowPoint is set.
    /// </summary>
    public Vector3 TouchPos
    {
        get
        {
            return touchPos;
        }

        set
        {
            touchPos = value;
        }
    }

    #endregion
}
