/*
 * Publishes the last awakened panel's id and pass input fields through a static instance.
 */
using ZallaDexLogin;
using UnityEngine;

public class RecoverPanel : MonoBehaviour
{
	public static RecoverPanel instance;
	void Awake() {
		instance = this;
	}
	public UIInput id, pass;
}
