/*
 * Shows a floating icon under a UI root. ShowIcon reparents the icon, turns it to match the root's
 * facing, and tweens it upward from a local height of 100 to 150. Five point two seconds after
 * Start, the icon hides and destroys itself.
 */
using UnityEngine;

public class BattleIconUI : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Invoke("FinishMove" , 5.2f);
	}
	
	public void ShowIcon(string tip  , Transform uiRoot){
		int fromHeight = 100;
		int toHeight = 150;
		this.transform.parent = uiRoot.transform;
		// A negative x scale marks a mirrored root, so the icon turns 180 degrees about y to stay
		// readable.
		if (uiRoot.transform.localScale.x > 0){
			this.transform.rotation = Quaternion.Euler(0,0,0);
		}else{
			this.transform.rotation = Quaternion.Euler(0,180f,0);
		}
		this.transform.localScale = new Vector3(2f,2f,2f);
		this.transform.localPosition = new Vector3(0,0,0);
		TweenPosition tweenPos = TweenPosition.Begin(this.gameObject, 0.8f , new Vector3(0, fromHeight, 0));
		tweenPos.from = new Vector3(0, fromHeight, 0);
		tweenPos.to = new Vector3(0, toHeight, 0);
		tweenPos.delay = 0.1f;
		tweenPos.style = UITweener.Style.Once;
	}
	
	private void FinishMove(){
		this.transform.gameObject.SetActive(false);
		Destroy(this.transform.gameObject);
	}
}
