using UnityEngine;

/// <summary>
/// Frames the open board and turns touches into drawing, panning and zooming. Zoom 0 shows the
/// whole board and 1 is closest; the position is a fraction of the board's width and height.
/// </summary>
public class CameraScript : MonoBehaviour {

    // Half the height, in cells, that the camera shows at its closest.
    const float closestSize = 4;

    CAManager manager;
    Camera cam;
    float zoomPercent;
    float wPosPercent = 0.5f;
    float hPosPercent = 0.5f;

    public bool DrawAllowed { get; set; }
    public bool DrawModeForManual { get; set; }

    public bool UseAutoDraw {
        get { return PlayerPrefs.GetInt("UseAutoDraw") == 1; }
        set { PlayerPrefs.SetInt("UseAutoDraw", value ? 1 : 0); }
    }

    public CameraProperties CamProperties {
        get { return new CameraProperties() { zoomPercent = zoomPercent, wPosPercent = wPosPercent, hPosPercent = hPosPercent }; }
        set {
            zoomPercent = value.zoomPercent;
            wPosPercent = value.wPosPercent;
            hPosPercent = value.hPosPercent;
        }
    }

    public void SetManager(CAManager manager) {
        this.manager = manager;
    }

    void Awake() {
        cam = GetComponent<Camera>();
    }

    void Update() {
        if (manager == null || !manager.Drawn) {
            return;
        }
        if (DrawAllowed) {
            HandleTouches();
        }
        cam.orthographicSize = Mathf.Lerp(FullSize(), closestSize, zoomPercent);
        transform.position = new Vector3(wPosPercent * manager.Grid.Width, hPosPercent * manager.Grid.Height, -10);
    }

    /// <summary>
    /// Touches on the GUI are ignored. One finger draws (auto draw, or manual draw mode) or pans
    /// (manual move mode); two fingers zoom, and with auto draw they pan too.
    /// </summary>
    void HandleTouches() {
        for (int i = 0; i < Input.touchCount; i++) {
            if (manager.Menu.TouchOnGUI(Input.GetTouch(i).position)) {
                return;
            }
        }
        if (Input.touchCount == 1) {
            Touch touch = Input.GetTouch(0);
            if (UseAutoDraw || DrawModeForManual) {
                manager.Grid.SetCell(cam.ScreenToWorldPoint(touch.position), manager.BrushIndex);
            } else {
                Pan(touch.deltaPosition);
            }
        } else if (Input.touchCount == 2) {
            Touch a = Input.GetTouch(0), b = Input.GetTouch(1);
            float before = Vector2.Distance(a.position - a.deltaPosition, b.position - b.deltaPosition);
            float after = Vector2.Distance(a.position, b.position);
            if (before > 0 && after > 0) {
                Zoom(after / before);
            }
            if (UseAutoDraw) {
                Pan((a.deltaPosition + b.deltaPosition) / 2);
            }
        }
    }

    /// <summary>
    /// The board follows the finger, so the camera moves the other way.
    /// </summary>
    void Pan(Vector2 screenDelta) {
        float unitsPerPixel = cam.orthographicSize * 2 / Screen.height;
        wPosPercent = Mathf.Clamp01(wPosPercent - screenDelta.x * unitsPerPixel / manager.Grid.Width);
        hPosPercent = Mathf.Clamp01(hPosPercent - screenDelta.y * unitsPerPixel / manager.Grid.Height);
    }

    /// <summary>
    /// A factor above 1 spreads the fingers and zooms in.
    /// </summary>
    void Zoom(float factor) {
        float full = FullSize();
        if (full <= closestSize) {
            return;
        }
        float size = Mathf.Lerp(full, closestSize, zoomPercent) / factor;
        zoomPercent = Mathf.Clamp01((full - size) / (full - closestSize));
    }

    /// <summary>
    /// The orthographic size that fits the whole board on the screen.
    /// </summary>
    float FullSize() {
        float aspect = (float)Screen.width / Screen.height;
        return Mathf.Max(manager.Grid.Height / 2f, manager.Grid.Width / 2f / aspect);
    }
}
