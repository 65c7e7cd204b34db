/*
 * Base for enemies that walk a nav mesh to map.finish while tracking the next path point. Start
 * registers the ant in map.Ants and sets its lives and speed from the subclass and map
 * multipliers. Update moves on through the path points, then calls OnFrameUpdate. hit applies a
 * Mark's damage, and OnDeath unregisters the ant, pays its reward and destroys it.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Ant : MonoBehaviour
{
	protected UnityEngine.AI.NavMeshAgent nav;
	public Map map;
	protected ProgPoint progPoint;
	protected int lives;
	protected float timeAlive;

	public abstract int StartingLives { get; }
	public abstract decimal MoneyValue { get; }

	public abstract void OnFrameUpdate();

	public abstract int StrengthLevel { get; }

	public class Mark {
		public int lifeCount;
		public Tower tower;

		public Mark(Tower tower, int lifeCount = 1) {
			this.lifeCount = lifeCount;
			this.tower = tower;
		}
		public Mark(int lifeCount = 1) {
			this.lifeCount = lifeCount;
		}

	}
	protected List<Mark> marks = new List<Mark>();

	bool alive = true;
	public bool Alive => alive;

	public int Lives => lives;
	public float GetDistanceTraveled()
	{
		// The point's distanceTo minus the straight gap still left to it, so the value rises as
		// the ant closes in.
		return progPoint.distanceTo - (Vector3.Distance(transform.position, progPoint.pos));
	}
	public float TimeAlive => timeAlive;

	public UnityEngine.AI.NavMeshAgent Nav
	{
		get
		{
			if (nav == null)
				nav = GetComponent<UnityEngine.AI.NavMeshAgent>();

			return nav;
		}
	}

	public virtual float Speed
	{
		get
		{
			// Reads the cached field, so Nav or Start must have run first.
			return nav.speed;
		}
		set
		{
			nav.speed = value;
		}
	}

	private void Start()
	{
		lives = StartingLives;
		Nav.speed *= map.AntSpeedMult;
		Nav.SetDestination(map.finish.position);
		map.Ants.Add(this);
		// Ants made through BirthTo already hold their parent's point and keep it.
		if (progPoint == null)
		{
			progPoint = map.progPtSys.Points[0];
		}
		OnStart();
	}

	public virtual bool isDemonAnt => false;

	public virtual void OnStart() { }

	float distToProgPt = 1e+11f;

	private void Update()
	{
		timeAlive += Time.deltaTime;
		float dist = Vector3.Distance(transform.position, progPoint.pos);
		if (dist < 0.3f)
		{
			progPoint = map.progPtSys.nextPoint(progPoint);
		}
		distToProgPt = dist;
		OnFrameUpdate();
	}

	public List<Mark> Marks => marks;

	public int MarkedLives
	{
		get
		{
			int c = 0;
			foreach(var mark in marks)
			{
				c += mark.lifeCount;
			}
			return c;
		}
	}

	public virtual void hit(Mark associatedMark)
	{
		marks.Remove(associatedMark);
		lives -= associatedMark.lifeCount;
		if(lives <= 0)
		{
			OnDeath();
			if(associatedMark.tower != null)
			{
				// On a kill only the lives actually left are credited: 3 lives hit by a 5-life
				// mark end at -2, and the tower gets 5 + -2 = 3.
				associatedMark.tower.damageDoneToAnts += associatedMark.lifeCount + lives;
			}
		}
		else
		{
			if(associatedMark.tower != null)
			{
				associatedMark.tower.damageDoneToAnts += associatedMark.lifeCount;
			}
		}
	}

	public virtual void OnDeath()
	{
		map.Ants.Remove(this);
		Destroy(gameObject);
		map.Money += MoneyValue;
		alive = false;
	}
	public void BirthTo(Ant a)
	{
		BirthTo(a, transform.position);
	}
	public void BirthTo(Ant a, Vector3 position)
	{
		// Runs right after Instantiate and before the child's Start, which then keeps this
		// progPoint and uses this map.
		a.timeAlive = this.timeAlive;
		a.map = this.map;
		a.Nav.Warp(position);
		a.progPoint = this.progPoint;
	}
}
