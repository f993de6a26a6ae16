// Stand-in for Unity's camera, canvas and rendering components. Nothing is drawn: a renderer's
// texture holds the pixels the player prints, and sprites are blank named placeholders.
namespace UnityEngine {
    public class Camera : Behaviour {
        public bool orthographic;
        public float orthographicSize = 5;

        /// <summary>The first live, active camera in the scene.</summary>
        public static Camera main {
            get {
                foreach (GameObject root in Host.roots) {
                    Camera c = root.activeSelf ? root.GetComponentInChildren<Camera>() : null;
                    if (c != null) {
                        return c;
                    }
                }
                return null;
            }
        }

        /// <summary>Orthographic: the screen's height spans twice orthographicSize world units.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) {
            float unitsPerPixel = orthographicSize * 2 / Screen.height;
            Vector3 centre = transform.position;
            return new Vector3(centre.x + (position.x - Screen.width / 2f) * unitsPerPixel,
                centre.y + (position.y - Screen.height / 2f) * unitsPerPixel, position.z);
        }
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour {
        public float alpha = 1;
        public bool blocksRaycasts = true;
        public bool interactable = true;
    }

    public class Renderer : Component {
        Material owned;

        /// <summary>Each renderer makes its own material on first use, as Unity's does.</summary>
        public Material material {
            get => owned ?? (owned = new Material());
            set => owned = value;
        }
    }

    public class Material : Object {
        public Texture mainTexture { get; set; }
    }

    public class Texture : Object {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture {
        Color[] pixels;

        public Texture2D(int width, int height) {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        /// <summary>Row-major from the bottom-left pixel, as Unity orders them.</summary>
        public void SetPixels(Color[] colors) {
            pixels = (Color[])colors.Clone();
        }

        public Color GetPixel(int x, int y) => pixels[x + y * width];

        public void Apply() { }
    }

    public class Sprite : Object {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }
}
