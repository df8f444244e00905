using UnityEngine;

public class CarouselPanelView : MonoBehaviour {
	public UITexture icon;
	public UITexture image;
	public int order;
	public string url;
	public string title;

	// NGUI sends OnClick on a tap; a tap that ends a drag opens nothing.
	void OnClick(){
		CarouselPromotionsViewController carousel = this.GetComponentInParent<CarouselPromotionsViewController>();
		if(!carousel.isDragging){
			carousel.ShowPromotionGame(this.title, this.order, this.url);
		}
	}
}
