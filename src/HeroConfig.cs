/*
 * Inspector-editable data for each hero upgrade level, plus a hero's avatar paired with its
 * prefab.
 */
using UnityEngine;

[System.Serializable]
public class HeroLevel {
	public int Cost;
	/// <summary>
	/// AmmoController rolls each hit's damage between MinPower and MaxPower.
	/// </summary>
	public float MinPower;
	public float MaxPower;
	public float HeroRadius;
	public float AttackSpeed;
	public Sprite HeroAvatar;
	public GameObject HeroAmmo;
	public GameObject HeroObject;
	public AudioClip AttackSound;
	public AudioClip SpawnSound;
}

[System.Serializable]
public class Hero {
	public Sprite HeroAvatar;
	public GameObject HeroPrefab;
}
