/*
 * Scales an actor's base health and attack values linearly by its grade, and looks up a money cost
 * and a money reward for the current grade from per-grade arrays.
 */
using UnityEngine;

public class MDActorGrade : MonoBehaviour
{
	MDActor _attachActor;
	public float HP_Addition;
	public float power_Addition;
	public float powerRand_Addition;

	public int grade;
	public int maxGrade;

	public int[] moneyCost;
	public int[] moneyReward;

	[System.Serializable]
	public class tagGradeInfo
	{
		public float a;
		public float b;
	};
	
	public tagGradeInfo[] gradeInfo;

	// Use this for initialization
	void Start ()
	{
		_attachActor = gameObject.GetComponent<MDActor> ();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void SetGrade(int n)
	{
		grade = n;
	}

	public float GetHP()
	{
		// Needs Start to have cached the MDActor first. With maxHealth 100, grade 3 and
		// HP_Addition 10 the result is 130; the two methods below use the same formula.
		float _HP = _attachActor.actorProperty.maxHealth + grade * HP_Addition;
		return _HP;
	}

	public float GetPower()
	{
		float _power = _attachActor.actorProperty.attackPower + grade * power_Addition;
		return _power;
	}

	public float GetPowerRand()
	{
		float _power_Rand = _attachActor.actorProperty.attackPowerRand + grade * powerRand_Addition;
		return _power_Rand;
	}

	public int GetMoneyCost()
	{
		int cost = 0;
		// Grade is 1-based here, so grade 2 reads moneyCost[1]. Grade 0, a negative grade or one
		// past the array's end gives 0.
		if (grade > 0 && grade <= moneyCost.Length)
		{
			cost = moneyCost[grade - 1];
		}

		return cost;
	}

	public int GetMoneyReward()
	{
		int reward = 0;
		if (grade > 0 && grade <= moneyReward.Length)
		{
			reward = moneyReward[grade - 1];
		}
		return reward;
	}
}
