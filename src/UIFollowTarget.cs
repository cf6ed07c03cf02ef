using UnityEngine;

/// <summary>
/// Attach this script to anything that you want anchored to the specified object.
/// </summary>

public class UIFollowTarget : MonoBehaviour
{
  public Transform target;

  private UISprite sprite;

  private Transform mTrans;
  // Camera that will be used to draw the target on screen
  private Camera mGameCamera;
  private Vector3 InitialPos = Vector3.zero;
  private Vector3 InitialLocalPos = Vector3.zero;

  // UI Camera that will be used to place this widget
  private Camera mUICamera;
  private bool mIsVisible;

  public Transform TopLeft;
  public Transform BottomRight;
  private float xMargin;
  private float yMargin;

  private float limitLeftX;
  private float limitTopY;
  private float limitRightX;
  private float limitBottomY;
  public float posZ = -1300f;

  private void Awake()
  {
    mTrans = transform;
  }

  private void Start()
  {
    sprite = GetComponent<UISprite>();
    // The default margins are half the object's local scale; SetTarget replaces them with 0.45/0.1
    // only when both are zero.
    xMargin = transform.localScale.x / 2;
    yMargin = transform.localScale.y / 2;
    InitialPos = gameObject.transform.position;
    InitialLocalPos = gameObject.transform.localPosition;
  }

  public void Reset()
  {
    target = null;
    gameObject.transform.position = InitialPos;
    gameObject.transform.localPosition = InitialLocalPos;
  }

  /// <summary>
  /// Set the visibility state of the anchored widget.
  /// </summary>

  private void SetVisible(bool val)
  {
    mIsVisible = val;
    for (int i = 0, imax = mTrans.childCount; i < imax; ++i)
    {
      NGUITools.SetActive(mTrans.GetChild(i).gameObject, val);
    }
  }

  public void SetMargin(float width, float height)
  {
    xMargin = width;
    yMargin = height;
  }

  // Set target to null if you want to disable the script
  public void SetTarget(GameObject targetObj, Camera GameCam, Camera UICam)
  {
    // Save the target
    if (targetObj)
    {
      target = targetObj.transform;
      enabled = true;
      if (GameCam)
        mGameCamera = GameCam;
      if (UICam)
        mUICamera = UICam;

      // NGUITools.FindCameraForLayer returns the first camera that includes this based on LayerMask, all you need to do is pass in the layer number
      if (!mGameCamera)
        mGameCamera = NGUITools.FindCameraForLayer(target.gameObject.layer);
      if (!mUICamera)
        mUICamera = NGUITools.FindCameraForLayer(gameObject.layer);

      if (xMargin == 0 && yMargin == 0)
      {
        xMargin = 0.45f;
        yMargin = 0.1f;
      }

      // Bounds are computed once, here, from the corner transforms; if the corners move later the
      // clamp limits stay stale. TopLeft and BottomRight must be assigned before calling.
      limitLeftX = TopLeft.transform.position.x + xMargin;
      limitRightX = BottomRight.transform.position.x - xMargin;
      limitTopY = TopLeft.transform.position.y - yMargin;
      limitBottomY = BottomRight.transform.position.y + yMargin;
    }
    else
    {
      target = null;
      enabled = false;
    }
  }

  // LateUpdate is called after all other update functions, such as Update. It is also called after Coroutines have been run in an Update function.
  private void LateUpdate()
  {
    if (target != null)
    {
      // Find the camera that is being used to draw the indicator
      Vector3 vpPos = mGameCamera.WorldToViewportPoint(target.position);

      // Convert the viewport position into the UI camera's world space, clamped to the limits
      Vector3 vpToView = mUICamera.ViewportToWorldPoint(vpPos);

      // Clamping keeps the widget inside the corner box with margins, so an off-screen target is
      // pinned to the nearest edge.
      if (vpToView.x < limitLeftX) vpToView.x = limitLeftX;
      else if (vpToView.x > limitRightX) vpToView.x = limitRightX;

      if (vpToView.y < limitBottomY) vpToView.y = limitBottomY;
      else if (vpToView.y > limitTopY) vpToView.y = limitTopY;

      transform.position = vpToView;
      // Rounding the local position to whole units keeps pixel-based widgets sharp; z is forced to
      // posZ to fix the draw depth.
      vpToView = mTrans.localPosition;
      vpToView.x = Mathf.RoundToInt(vpToView.x);
      vpToView.y = Mathf.RoundToInt(vpToView.y);
      vpToView.z = posZ;
      mTrans.localPosition = vpToView;
    }
  }
}
