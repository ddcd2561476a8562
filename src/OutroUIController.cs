/*
 * A window that, when opened, plays the Outro component found on its "Outro" child during Awake.
 */
using UnityEngine;

public class OutroUIController : BaseUIController 
{
	public OutroUIController ()
	{

	}

	private Outro _outro;

	protected override void Awake()
	{
		base.Awake();

		_outro = transform.Find("Outro").GetComponent<Outro>();
	}

	public override bool OpenForm(EventData e)
	{
		_outro.Play();
		return true;
	}

	public override void ReInit()
	{
		base.ReInit();
	}
}
