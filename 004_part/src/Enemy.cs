/*
 * Moves an enemy leftward along x, scaled by the race speed, while Game.I's state is RACING or
 * later, and plays animations chosen by an integer state. Init or InitAndWarp set speed, vanish
 * distance and target; otherwise Start aims thirty units left of the spawn point. The enemy is
 * destroyed silently once it is far past its target or when the game state falls below START.
 */
using UnityEngine;

[System.Serializable]
public class Enemy : MonoBehaviour {
	public float MyHP = 50;
	private float maxHP;
	public float WeaknessPercentage = 25;
	public float ResistPercentage = 25;
	public float MoveSpeed = 3;
	private Vector3 myDestinationTarget = Vector3.zero;
	public float AttackDistance = 2;
	public float AttackRate = 1;
	public float MyDamage = 10;
	public float DeathVanishDelay = 4;

	public Animation MyAnimator;
	public string IdleAnimation;
	public string RunAnimation;
	public string AttackAnimation;
	public string[] DeathAnimations;
	public Vector3 HPLocationMod = Vector3.up;
	public float EnemyVanishDistance = 6;

	private Game g;
	private Transform mt;
	private float lat;
	private int state; // 0 IDLE, 1 RUNNING, 2 ATTACKING, 3 HONKING, 4 DEAD

	public void Start() {
		g = Game.I;
		mt = gameObject.transform;
		if (!MyAnimator) MyAnimator = gameObject.GetComponent<Animation>();

		maxHP = MyHP;

		// An exact zero target counts as unset, so a target set through Init before Start
		// survives.
		if (myDestinationTarget==Vector3.zero) {
			myDestinationTarget = mt.position;
			myDestinationTarget.x -= 30;
		}
	}
	
	public void Init(float s, float vd, Vector3 target) {
		MoveSpeed = s;
		EnemyVanishDistance = vd;
		myDestinationTarget = target;
	}

	public void InitAndWarp(float s, float vd, float fuzzy, Vector3 target) {
		Init(s,vd,target);

		// Shifts the enemy left by 75 to 125 percent of fuzzy; with fuzzy 4, that is 3 to 5 units.
		float nX = transform.position.x - Random.Range(fuzzy*0.75f, fuzzy*1.25f);
		Vector3 pos = transform.position;
		pos.x = nX;
		transform.position = pos;
	}
	
	public void Update () {
		Enemy hm = this;
		if (g.state >= GameStates.RACING && mt) {
			// HP at or below zero, or NaN, stops all movement, and only animations keep updating.
			if (!(MyHP>0)) { if (MyAnimator) hm.showAnimations(); return; }
			// A target to the right means the enemy has passed it, so it keeps moving left and is
			// removed once more than EnemyVanishDistance beyond it.
			if (myDestinationTarget.x>mt.position.x) {
				state = 1;
				// The step is per frame, not per second: MoveSpeed 3 at currentSpeed 120 and
				// timeScale 1 moves 6 units each frame.
				float nX = mt.position.x - MoveSpeed*CarRaceVisuals.I.currentSpeed/60.0f*Time.timeScale;
				Vector3 pos = mt.position;
				pos.x = nX;
				mt.position = pos;
				if (myDestinationTarget.x-mt.position.x>EnemyVanishDistance) Die(true);
			}else{
				if (mt.position.x-myDestinationTarget.x>AttackDistance) {
					state = 1;
					float nnX = mt.position.x - MoveSpeed*CarRaceVisuals.I.currentSpeed/60.0f*Time.timeScale;
					Vector3 npos = mt.position;
					npos.x = nnX;
					mt.position = npos;
				}
			}

		} else if (g.state < GameStates.START) Die(true);

		if (MyAnimator) hm.showAnimations();
	}

	public void ShowDamage() {
	}
	
	/// <summary>
	/// A non-silent death sets state 4 for the death clip and delays destruction by
	/// DeathVanishDelay seconds.
	/// </summary>
	public void Die(bool silent) {
		if (!silent) {
			state = 4;
			Destroy(gameObject, DeathVanishDelay);
		} else Destroy(gameObject);
	}

	private void showAnimations() {
		if (state==1 && !MyAnimator.IsPlaying(RunAnimation)) { // Run when state = 1
			if (RunAnimation!=string.Empty) MyAnimator.Play(RunAnimation);
		} else if (state==2 && !MyAnimator.IsPlaying(AttackAnimation)) { // Attack when state = 2
			if (AttackAnimation!=string.Empty) MyAnimator.Play(AttackAnimation);
		} else if (state==3 && !MyAnimator.IsPlaying(AttackAnimation)) { // Honk when state = 3
			if (IdleAnimation!=string.Empty && !MyAnimator.IsPlaying(IdleAnimation)) MyAnimator.Play(IdleAnimation);
		} else if (state==4) {
			// Plays one random death clip, then moves to state 5 so it is not restarted on later
			// frames.
			if (DeathAnimations.Length>0) MyAnimator.Play(DeathAnimations[Random.Range(0,DeathAnimations.Length)]);
			state = 5;
		}
	}
}
