/*
 * One flavor machine, whose GameObject name serves as both the flavor key checked in GameManager
 * and the base of its sprite paths. unLockItem and enableFlavor both show the juice inside and
 * turn off the ToolIconButton; unLockItem also makes every machine button non-interactive.
 * setCanFall switches the pour button on or off so only the selected machine takes presses.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlavorItem : MonoBehaviour
{
		//一个flavor有多个机器
		public Button[] Machichs;
		public Image FlavorInMachie;
		public Button addBtn;
		private TouchEvent pressOpotin;

		// Use this for initialization
		void Start ()
		{
				// Cached once here; setCanFall uses it, so setCanFall needs Start to have run
				// first.
				pressOpotin = addBtn.GetComponent<TouchEvent> ();
		}

		// Update is called once per frame
		void Update ()
		{
		}

		public void unLockItem ()
		{
				foreach (Button btn in Machichs) {
						btn.interactable = false;
				}
				ToolIconButton toolBtn = this.GetComponent<ToolIconButton> ();
				toolBtn.enabled = false;
				FlavorInMachie.gameObject.SetActive (true);
				// Sprite path is the folder, this object's name and the digit 0.
				FlavorInMachie.sprite = Resources.Load<Sprite> ("machine_fruit juice/" + this.name + 0);
		}

		public void enableFlavor ()
		{
				FlavorInMachie.gameObject.SetActive (true);

				FlavorInMachie.sprite = Resources.Load<Sprite> ("machine_fruit juice/" + this.name + 0);
				this.GetComponent<ToolIconButton> ().enabled = false;
		}

		public bool isUnlock ()
		{
				return GameManager.Instance.isFlavorMade (this.name);
		}

		public void setCanFall (bool flag)
		{
				this.addBtn.interactable = flag;	
				// Turning off raycastTarget as well lets touches pass through the disabled button.
				this.addBtn.GetComponent<Image> ().raycastTarget = flag;
				pressOpotin.enabled = flag;
		}
}
