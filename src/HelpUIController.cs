/*
 * The help pages. OpenForm reads "page" (the first page shown, from 0) and "caller" (who opened
 * it). Each page is a Localer text "help_page_N" (N from 1) under the title "Help"; the pages are
 * those keys that have a text, at least one. ButtonNext and ButtonPrev turn the pages, ButtonClose
 * closes the window.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpUIController : BaseUIController
{
	public const string PAGE_KEY = "help_page_";

	private int _page = 0;
	private int _pagesCount = 1;
	private string _caller = string.Empty;

	private Text _title;
	private Text _text;
	private Text _pageText;
	private GameObject _buttonNext;
	private GameObject _buttonPrev;

	protected override void Awake()
	{
		base.Awake();
		ClickOutside = false;
		FindControls();
		if (!Dynamic)
		{
			gameObject.SetActive(false);
		}
	}

	private void FindControls()
	{
		if (_text != null)
		{
			return;
		}
		Transform fon = transform.Find("HelpWindowFon");
		_title = fon.Find("Title").GetComponent<Text>();
		_text = fon.Find("Text").GetComponent<Text>();
		_pageText = fon.Find("PageText").GetComponent<Text>();
		_buttonNext = transform.Find("ButtonNext").gameObject;
		_buttonPrev = transform.Find("ButtonPrev").gameObject;
	}

	public override bool OpenForm(EventData e)
	{
		TryRescale();
		FindControls();
		_caller = e.Data.ContainsKey("caller") ? (string)e.Data["caller"] : string.Empty;
		_pagesCount = CountPages();
		_page = e.Data.ContainsKey("page") ? (int)e.Data["page"] : 0;
		_page = System.Math.Max(0, System.Math.Min(_page, _pagesCount - 1));
		ReInit();
		return true;
	}

	private static int CountPages()
	{
		int count = 0;
		while (Localer.GetText(PAGE_KEY + (count + 1).ToString()) != PAGE_KEY + (count + 1).ToString())
		{
			count++;
		}
		return System.Math.Max(1, count);
	}

	public override void ReInit()
	{
		base.ReInit();
		FindControls();
		_title.text = Localer.GetText("Help");
		_text.text = Localer.GetText(PAGE_KEY + (_page + 1).ToString());
		_pageText.text = (_page + 1).ToString() + "/" + _pagesCount.ToString();
		_buttonPrev.SetActive(_page > 0);
		_buttonNext.SetActive(_page < _pagesCount - 1);
	}

	public void ButtonNextOnClick()
	{
		if (_page < _pagesCount - 1)
		{
			_page++;
			ReInit();
		}
	}

	public void ButtonPrevOnClick()
	{
		if (_page > 0)
		{
			_page--;
			ReInit();
		}
	}

	public void ButtonCloseOnClick()
	{
		Hide();
	}
}
