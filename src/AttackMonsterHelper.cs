/*
 * Relays an Attack message received by this child object to its parent's components.
 */
using UnityEngine;

public class AttackMonsterHelper : MonoBehaviour {

	void Attack () {
		this.transform.parent.SendMessage ("Attack");
	}
}
