/*
 * Forwards pointer enter and exit on this area to the parent of Transf through SendMessage.
 */
using UnityEngine;


/// <summary>
/// Обработка наведения мыши на объекты Gates.
/// </summary>
public class GatesPopUpBack : MonoBehaviour
{
	public Transform Transf;

	public void OnOver()
    {
		Transf.parent.SendMessage("OnOver");
    }

    public void OnExit()
    {
		Transf.parent.SendMessage("OnExit");
    }

}
