/*
 * Lays out one page mark per promotion in a row centred on the original mark, and dims all but the
 * selected one; Initialize builds, from pageMark and its clones, the list that SetSelectedPage
 * walks, so it must run first.
 */
using UnityEngine;
using System.Collections.Generic;
using UIRectExtensions;

public class CarouselPagerController : MonoBehaviour {
	public UIWidget pageMark;
	public float pageSpacing;
	public float unselectedAlpha;

	private List<UIWidget> pages;

	public void Initialize(int count){
		this.pages = new List<UIWidget>();
		this.pages.Add(this.pageMark);
		// For 3 pages and spacing 30 the row starts 30 left of the mark, which puts the marks at
		// offsets -30, 0 and 30.
		Vector2 firstPosition = this.pageMark.GetAnchorPosition() - Vector2.right * (this.pageSpacing * (count - 1) / 2);
		for(int i = 0; i < count; i++){
			if(i > 0){
				UIWidget page = GameObject.Instantiate<UIWidget>(this.pageMark);
				page.transform.parent = this.pageMark.transform.parent;
				page.transform.localScale = Vector3.one;
				this.pages.Add(page);
			}
			this.pages[i].SetAnchorPosition(firstPosition + Vector2.right * (this.pageSpacing * i));
		}
		this.SetSelectedPage(0);
	}

	public void SetSelectedPage(int page){
		for(int i = 0; i < this.pages.Count; i++){
			this.pages[i].alpha = i == page ? 1f : this.unselectedAlpha;
		}
	}
}
