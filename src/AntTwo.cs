/*
 * Small ant that animates its legs only while the ant count is under AntOne.animateLegsAt, and
 * leaves one AntOne behind when it dies.
 */
using UnityEngine;

public class AntTwo : Ant
{
    [SerializeField]
    private SkinnedMeshRenderer mesh;
    float progress;

    /// <summary>
    /// Wave 10 pays 2.5, wave 24 pays 0.4, and from wave 25 on the 0.3 floor holds.
    /// </summary>
    public override decimal MoneyValue => (decimal) Mathf.Max(0.3f, 4 - map.waveNum * 0.15f);

    public override void OnFrameUpdate()
    {
        if (map.Ants.Count < AntOne.animateLegsAt)
        {
            progress += Time.deltaTime * Speed * 1000;
            if (progress > 400)
            {
                progress -= 400;
            }
            if (progress < 200)
            {
                mesh.SetBlendShapeWeight(0, progress <= 100 ? progress : 200 - progress);
                mesh.SetBlendShapeWeight(1, 0);
            }
            else
            {
                mesh.SetBlendShapeWeight(1, progress <= 300 ? progress - 200 : 400 - progress);
                mesh.SetBlendShapeWeight(0, 0);
            }
        }
    }

    /// <summary>
    /// Wave 14 with a multiplier of 1 gives 7 lives.
    /// </summary>
    public override int StartingLives => (int) ((map.waveNum / 7 + 5) * map.AntLifeMult);

    public override void OnDeath()
	{
		base.OnDeath();

		AntOne bug = Instantiate(Resources.Load<GameObject>("AntOne")).GetComponent<AntOne>();
		// BirthTo hands over position, path point and time alive before the new ant's Start runs.
		BirthTo(bug);
	}

	public override int StrengthLevel => 2;
}
