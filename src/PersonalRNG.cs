/*
 * Linear congruential generator: each draw sets Xi to (43690*Xi + 1) mod 131071, computed in long
 * to avoid overflow, and value divides by m to give a float in [0, 1). Example: from Xi = 1 the
 * next Xi is 43691 and value returns about 0.3333. Range(0, 10) for int truncates min +
 * value*(max-min), so that draw gives 3.
 */
using UnityEngine;

//Our own RNG
public class PersonalRNG
{
	
	const int m = 131071 ;
	const int a = 43690;
	const int c = 1;
	
	private int Xi = 2323435; //initial seed
	
	public int randomUsages = 0;
	

	
	int LinearCongruentialInt
	{
		get
		{
			Xi = (int)( ( (long)a*Xi+c )%m );
			
			randomUsages +=1;
			// The usage counter goes back to 0 once it passes 200000000.
			if( randomUsages > 200000000 )
			{
				randomUsages = 0;
			}
			
			return Xi;
		}
	}
	
	public PersonalRNG( int initialSeed )
	{
		Xi = initialSeed;	
	}
	
	public PersonalRNG()
	{

	}
	
	public Vector3 insideUnitSphere
	{
		get
		{
			
			Vector3 r = new Vector3( LinearCongruentialInt, LinearCongruentialInt, LinearCongruentialInt);
			r.Normalize();
			return (r*value);
		}
	}
	
	public Vector3 onUnitSphere
	{
		get
		{
			Vector3 r = new Vector3( LinearCongruentialInt, LinearCongruentialInt, LinearCongruentialInt);
			r.Normalize();
			return r;
		}
	}
	
	public int seed
	{
		get
		{
			return Xi;
		}
		
		set
		{
			Xi = value;
		}
	}
	
	public float value
	{
		get
		{	
			int rand = Mathf.Abs( LinearCongruentialInt );
			
			return (float)rand/m;
		
		}
	}
	
	
	public float Range( float min, float max )
	{
		
		float range = max-min;
		float genRange = value; // we need one call so we can backtrack for float
		
		
		return min + ( genRange*range);
	}
	
	
	public int Range( int min, int max )
	{

		float genRange = value; // we need one call so we can backtrack for float
		
		return (int)(min + ( genRange*(max-min) ));
	}
	

}
