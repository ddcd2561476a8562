/*
 * Fades a quest popup in and out by tweening its CanvasGroup alpha with LeanTween. Start creates
 * the inner quest window from a prefab and keeps its QuestWindowInnerData, so ShowQuestPopup only
 * works after Start has run. ShowQuestPopup fills that window and fades it in. Any mouse press
 * while it is showing schedules HidePopup 0.1 seconds later, which fades it out and raises onHide.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestPopup : MonoBehaviour
{
    public delegate void OnHide();
    public const float  CHANGE_SPEED = 0.3f;

    /// <summary>
    /// Called by HidePopup with no null check, so it must be assigned before the popup can be
    /// hidden.
    /// </summary>
    public OnHide       onHide;

    QuestWindowInnerData    _innerData;
    bool                    _isShowing;

   public void ShowQuestPopup(string id)
   {
      _innerData.Init(id, true);

      ShowPopup();
   }

   /// <summary>
   /// Hides at once without a tween and without raising onHide; a fade that is still running is not
   /// cancelled.
   /// </summary>
   public void HidePopupForce()
   {
      _isShowing = false;

      CanvasGroup group = transform.GetComponent<CanvasGroup>();
            group.alpha = 0;
   }

   public void HidePopup()
   {
      CanvasGroup group = this.transform.GetComponent<CanvasGroup>();

      // Stops a running fade-in so that it cannot keep raising alpha while this fade-out lowers
      // it.
      LeanTween.cancel(this.gameObject);

       LeanTween.value(gameObject, group.alpha, 0, CHANGE_SPEED).setOnUpdate((float val) =>
       {
           group.alpha = val;
       });

       _isShowing = false;
      onHide();
   }

   public void ShowPopup()
   {
      _isShowing = true;

      CanvasGroup group = this.transform.GetComponent<CanvasGroup>();
       LeanTween.cancel(this.gameObject);

       LeanTween.value(gameObject, group.alpha, 1, CHANGE_SPEED).setOnUpdate((float val) =>
       {
           group.alpha = val;
       });
   }

   void Update()
   {
      // GetMouseButtonDown is true only on the frame of the press, so holding the button schedules
      // a single hide.
      if(_isShowing && !IsInvoking("HidePopup") && Input.GetMouseButtonDown(0))
      {
         Invoke("HidePopup", 0.1f);
      }
   }

   void Start () 
   {
      GameObject go = Resources.Load("Prefabs/UI/quest_window/QuestWindowInnerData", typeof(GameObject)) as GameObject;

      GameObject questWindow = Instantiate(go, new Vector3(0,0,0), Quaternion.identity) as GameObject;
      questWindow.transform.SetParent(transform);
         
      // The small negative z puts the inner window just in front of the popup's own plane.
      questWindow.transform.localPosition = new Vector3(0,0,-0.1f);
      questWindow.transform.SetAsLastSibling();
      questWindow.transform.localScale = Vector3.one;

        _innerData = questWindow.GetComponent<QuestWindowInnerData>();
   }
}
