/*
 * Turns touch input on the world map into camera moves and unit taps. A drag pans the map center,
 * releasing it lets Update glide on with the last step, TargetLocation starts a fixed-step glide
 * toward a point, a pinch zooms by field of view, and a tap raycasts to a unit or march. The glide
 * flags live in GameData, and Init must run first to set the world and the ground plane.
 */
using Scorpio;
using SimpleJson;
using UnityEngine;

public class WorldMouseEvent : MonoBehaviour
{
    WorldMap world;
    float moveSpeed;
    /// <summary>
    /// Per-frame decay of the drag glide: a step of length 1 drops below 0.01 after 29 frames,
    /// covering about 5.6 times that step in all.
    /// </summary>
    float damping = 0.85f;

    Vector3 initPos;
    Vector3 deltaMove;
    Vector3 deltaPos = Vector3.zero;
    Vector3 targetPos = Vector3.zero;
    public Vector3 speed = Vector3.zero;

    public void Init(WorldMap w)
    {
        world = w;
        moveSpeed = Singleton<StaticDataManager>.Instance.GetFloat("GameParams", "outScreenSpeed");
        groundPlane = new Plane(Vector3.up, 0);
        GameData.SetBool("OnCamSpring", false);
        GameData.SetBool("OnDrag", false);
    }

    void OnFingerUp(FingerUpEvent e)
    { 
        // Moved fingers belong to OnDrag; taps over UI other than the root, with blocking windows
        // open, or with no main camera are ignored.
        if (e.Finger.Moved)
            return;
        if (UICamera.selectedObject != null && UICamera.selectedObject.name != "UI Root")
            return;
        if (CanMove() == false)
            return;
        if (Camera.main == null)
            return;
        Ray ray = Camera.main.ScreenPointToRay(e.Position);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit))
        {
            // Unit colliders sit one level below the WorldUnit. March "Box" colliders sit one
            // level below the WorldMarch, and other march parts sit two levels below. A collider
            // at the scene root has no parent and is no unit.
            Transform item = hit.transform.parent;
            WorldUnit unit = item != null ? item.GetComponent<WorldUnit>() : null;
            if (unit != null)
            {
                unit.TouchMe();
            }
            else if (hit.transform.name.Contains("Box"))
            {
                WorldMarch march = hit.transform.parent.GetComponent<WorldMarch>();
                if (march != null)
                    march.TouchMe();
            }
            else if (hit.transform.parent != null && hit.transform.parent.parent != null)
            {
                WorldMarch march = hit.transform.parent.parent.GetComponent<WorldMarch>();
                if (march != null)
                    march.TouchMe();
            }
            Debug.Log("rayhit.transform.name:"+hit.transform.name);
        }
    }

    void Update()
    {
        // Follow glide from TargetLocation: it moves by the same speed vector each frame and stops
        // within 0.01 of the target.
        if (GameData.GetBool("OnCamWorkSpring") == true)
        {
            if ((targetPos - world.centerPos).magnitude < 0.01f)
            {
                GameData.SetBool("OnCamWorkSpring", false);
                return;
            }
            //如果在跟随
            world.MoveCenter(speed);
        }
        //如果在弹性移动
        if (GameData.GetBool("OnCamSpring") == false)
            return;
        // Decay runs before the move, so the first frame after release moves by 0.85 of the last
        // drag step.
        deltaPos *= damping;
        if (deltaPos.magnitude < 0.01f)
        {
            GameData.SetBool("OnCamSpring", false);
            return;
        }
        world.MoveCenter(deltaPos);
    }

    public void TargetLocation(Vector3 pos)
    {
        targetPos = pos;
        // A tenth of the gap, so a target 5 units away is reached in about ten steps of 0.5.
        speed = (targetPos - world.centerPos) / 10.0f;
        GameData.SetBool("OnCamWorkSpring", true);
    }

    void OnDrag(DragGesture gesture)
    {
        if (UICamera.selectedObject != null && UICamera.selectedObject.name != "UI Root")
            return;
        if (CanMove() == false)
            return;
        switch (gesture.Phase)
        {   
            case ContinuousGesturePhase.Started:
                break;
            case ContinuousGesturePhase.Updated:
                GameData.SetBool("OnCamWorkSpring", false);
                deltaMove = gesture.DeltaMove;
                Vector2 pos = gesture.Position;
                // Old and new finger positions are projected onto the ground plane; the center
                // moves by p2 minus p1, against the finger's ground motion, and deltaPos is kept
                // for the Ended glide.
                Vector2 posOld = gesture.Position - gesture.DeltaMove;
                Ray ray1 = GameData.cameraMain.ScreenPointToRay(new Vector3(pos.x, pos.y, 0));
                Ray ray2 = GameData.cameraMain.ScreenPointToRay(new Vector3(posOld.x, posOld.y, 0));
                Vector3 p1 = Util.PlaneRayIntersection(groundPlane, ray1);
                Vector3 p2 = Util.PlaneRayIntersection(groundPlane, ray2);

                deltaPos = -p1 + p2;
                world.MoveCenter(deltaPos);

                break;
            case ContinuousGesturePhase.Ended:
                GameData.SetBool("OnCamSpring", true);
                break;
        }
    }

    /// <summary>
    /// Horizontal plane through the origin, built in Init and used by OnDrag.
    /// </summary>
    private Plane groundPlane;
    void OnPinch(PinchGesture gesture)
    {
        if (Camera.main == null)
            return;
        float fieldOfView = Camera.main.fieldOfView;
        // A pinch delta of 40 narrows the view by 2 degrees; the result is held between 45 and 55.
        fieldOfView -= gesture.Delta * 0.05f;
        if (fieldOfView < 45)
            fieldOfView = 45;
        else if (fieldOfView > 55)
            fieldOfView = 55;
        Camera.main.fieldOfView = fieldOfView;
    }

    bool CanMove()
    {
        // Windows allowed before map input stops: 1 with local resources or 2 otherwise, plus one
        // per listed overlay that is open. With remote resources and GuideUI open the limit is 3,
        // so a fourth window blocks taps and drags.
        int minCount = 1;
        if (GameData.usingLocalRes == false)
            minCount = 2;
        if (Singleton<UIManager>.Instance.IsOpen("NoticeUI"))
            minCount += 1;
        if (Singleton<UIManager>.Instance.IsOpen("MessageUI"))
            minCount += 1;
        if (Singleton<UIManager>.Instance.IsOpen("ItemEffectUI"))
            minCount += 1;
        if (Singleton<UIManager>.Instance.IsOpen("NewUserUI"))
            minCount += 1;
        if (Singleton<UIManager>.Instance.IsOpen("GuideUI"))
            minCount += 1;
        if (Singleton<UIManager>.Instance.IsOpen("MovecityTipsUI"))
            minCount += 1;
        return (Singleton<UIManager>.Instance.OpenUICount() <= minCount);
    }
}
