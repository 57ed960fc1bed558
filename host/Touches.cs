// The player's finger for the host: taps, swipes and drags played on the stand-in touchscreen, so
// they reach the game through its own touch code (TouchManager and the touch handlers).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;

public static class Touches
{
    private const int MOVE_STEPS = 4;
    private const int GRID = 5;
    private const float SWIPE_SCREEN_SHARE = 0.25f;

    /// <summary>
    /// A touch down and up on the named object.
    /// </summary>
    public static string Tap(string objectName)
    {
        GameObject target = Find(objectName);

        if (target == null)
        {
            return "no active object named " + objectName;
        }

        Vector2 point;
        string note = Aim(target, out point) + TouchesOff();
        Touchscreen.Begin(point);
        Player.Frame();
        Touchscreen.End();
        Player.Frame();
        return "tapped " + objectName + " at " + Format(point) + note;
    }

    /// <summary>
    /// A quarter-screen swipe (up, down, left or right) from a spot no touchable object covers.
    /// </summary>
    public static string Swipe(string direction)
    {
        Vector2 step;

        switch (direction)
        {
            case "up": step = new Vector2(0f, 1f); break;
            case "down": step = new Vector2(0f, -1f); break;
            case "left": step = new Vector2(-1f, 0f); break;
            case "right": step = new Vector2(1f, 0f); break;
            default: return "no swipe direction " + direction + " (up, down, left, right)";
        }

        Vector2 start = FreeSpot();
        Vector2 end = start + step * Screen.height * SWIPE_SCREEN_SHARE;
        string note = TouchesOff();
        Play(start, end);
        return "swiped " + direction + " from " + Format(start) + " to " + Format(end) + note;
    }

    /// <summary>
    /// A touch that lands on the named object and moves by (x, y) screen pixels before lifting.
    /// </summary>
    public static string Drag(string objectName, float x, float y)
    {
        GameObject target = Find(objectName);

        if (target == null)
        {
            return "no active object named " + objectName;
        }

        Vector2 start;
        string note = Aim(target, out start) + TouchesOff();
        Vector2 end = start + new Vector2(x, y);
        Play(start, end);
        return "dragged " + objectName + " from " + Format(start) + " to " + Format(end) + note;
    }

    private static string TouchesOff()
    {
        return TouchManager.Instance.IsHandlingTouches ? string.Empty : " (the game ignores touches now)";
    }

    private static void Play(Vector2 start, Vector2 end)
    {
        Touchscreen.Begin(start);
        Player.Frame();

        for (int i = 1; i <= MOVE_STEPS; i++)
        {
            Touchscreen.Move(Vector2.Lerp(start, end, (float)i / MOVE_STEPS));
            Player.Frame();
        }

        Touchscreen.End();
        Player.Frame();
    }

    /// <summary>
    /// The active object of that name; of several, a touchable one opened last; of several such in
    /// one view (a carousel's entries), the one nearest the middle of the screen.
    /// </summary>
    private static GameObject Find(string objectName)
    {
        List<GameObject> named = Player.SceneObjects.Where(go => go.activeInHierarchy && go.name == objectName).ToList();
        GameObject touchable = named.LastOrDefault(go => Colliders(go).Count > 0);

        if (touchable == null)
        {
            return named.LastOrDefault();
        }

        GameObject view = ViewOf(touchable);
        return named.Where(go => Colliders(go).Count > 0 && ViewOf(go) == view).OrderBy(FromMiddle).First();
    }

    private static GameObject ViewOf(GameObject go)
    {
        View view = go.GetComponentInParent<View>();
        return view != null ? view.gameObject : go.transform.root.gameObject;
    }

    private static float FromMiddle(GameObject go)
    {
        Camera camera = TouchManager.GetCameraForLayer(go.layer);

        if (camera == null)
        {
            return 0f;
        }

        Vector2 point = camera.WorldToScreenPoint(Colliders(go)[0].center);
        return (point - new Vector2(Screen.width * 0.5f, Screen.height * 0.5f)).magnitude;
    }

    /// <summary>
    /// A screen point on the target where it is the first to hear a touch, else its centre with
    /// a note of what covers it.
    /// </summary>
    private static string Aim(GameObject target, out Vector2 point)
    {
        Camera camera = TouchManager.GetCameraForLayer(target.layer);

        if (camera == null)
        {
            point = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            return " (no camera shows its layer)";
        }

        List<Bounds> boxes = Colliders(target);

        if (boxes.Count == 0)
        {
            point = camera.WorldToScreenPoint(target.transform.position);
            return " (it has no collider)";
        }

        List<Vector2> candidates = new List<Vector2>();

        foreach (Bounds box in boxes)
        {
            // The box's corners on the screen.
            Vector3 a = camera.WorldToScreenPoint(box.min);
            Vector3 b = camera.WorldToScreenPoint(box.max);
            Vector2 min = new Vector2(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y));
            Vector2 size = new Vector2(Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y));
            candidates.Add(min + size * 0.5f);

            for (int i = 0; i < GRID; i++)
            {
                for (int j = 0; j < GRID; j++)
                {
                    candidates.Add(new Vector2(min.x + size.x * (i + 0.5f) / GRID, min.y + size.y * (j + 0.5f) / GRID));
                }
            }
        }

        GameObject cover = null;

        foreach (Vector2 candidate in candidates)
        {
            GameObject first = FirstHearer(candidate);

            if (first != null && (first.transform.IsChildOf(target.transform) || target.transform.IsChildOf(first.transform)))
            {
                point = candidate;
                TouchHandler blocker = TouchManager.Instance.GetHandlersAt(candidate).OfType<TouchHandler>().FirstOrDefault();
                return blocker != null && blocker.Owner.GetComponent<TouchBlocker>() != null ? " (behind " + blocker.Owner.name + ")" : string.Empty;
            }

            cover = cover ?? first;
        }

        point = candidates[0];
        return cover != null ? " (under " + cover.name + ")" : " (nothing there takes touches)";
    }

    /// <summary>
    /// A screen point where no touchable object (other than a touch blocker) takes a touch.
    /// </summary>
    private static Vector2 FreeSpot()
    {
        for (int j = GRID / 2; j < GRID + GRID / 2; j++)
        {
            for (int i = GRID / 2; i < GRID + GRID / 2; i++)
            {
                Vector2 candidate = new Vector2(Screen.width * ((i % GRID) + 0.5f) / GRID, Screen.height * ((j % GRID) + 0.5f) / GRID);

                if (FirstHearer(candidate) == null)
                {
                    return candidate;
                }
            }
        }

        return new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
    }

    /// <summary>
    /// The owner of the first touch handler (other than a touch blocker) at the point, or the
    /// first tappable hit.
    /// </summary>
    private static GameObject FirstHearer(Vector2 point)
    {
        TouchHandler handler = TouchManager.Instance.GetHandlersAt(point).OfType<TouchHandler>().FirstOrDefault(h => h.Owner.GetComponent<TouchBlocker>() == null);

        if (handler != null)
        {
            return handler.Owner;
        }

        foreach (Component hit in TouchManager.Instance.Raycast(point))
        {
            if (hit.GetComponentInParent<ITappable>() != null)
            {
                return hit.gameObject;
            }
        }

        return null;
    }

    private static List<Bounds> Colliders(GameObject target)
    {
        List<Bounds> boxes = new List<Bounds>();
        boxes.AddRange(target.GetComponentsInChildren<Collider>().Where(c => c.enabled).Select(c => c.bounds));
        boxes.AddRange(target.GetComponentsInChildren<Collider2D>().Where(c => c.enabled).Select(c => c.bounds));
        return boxes;
    }

    private static string Format(Vector2 point)
    {
        return string.Format(CultureInfo.InvariantCulture, "({0:0}, {1:0})", point.x, point.y);
    }
}
