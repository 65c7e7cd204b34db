/*
 * Mid-sized ant whose leg blend shapes cycle only while fewer than AntOne.animateLegsAt ants are
 * alive. On death it splits into three AntTwo at its own spot, each inheriting its path point and
 * time alive.
 */
using UnityEngine;

public class AntFive : Ant
{
    [SerializeField]
    private SkinnedMeshRenderer mesh;
    float progress;

    /// <summary>
    /// Reward falls by 0.15 per wave with a floor of 1, so wave 20 pays 5.
    /// </summary>
    public override decimal MoneyValue => (decimal) Mathf.Max(1, 8 - map.waveNum * 0.15f);

    public override void OnFrameUpdate()
    {
        if (map.Ants.Count < AntOne.animateLegsAt)
        {
            // progress loops over 0..400: shape 0 rises to 100 and back over the first half, and
            // shape 1 does the same over the second, so at 350 shape 1 is 50.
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

    public override int StartingLives => (int)((map.waveNum / 4 + 8) * map.AntLifeMult);

	public override void OnDeath()
	{
		base.OnDeath();

		var bug = Instantiate(Resources.Load<GameObject>("AntTwo")).GetComponent<AntTwo>();
		BirthTo(bug);
		bug = Instantiate(Resources.Load<GameObject>("AntTwo")).GetComponent<AntTwo>();
		BirthTo(bug);
		bug = Instantiate(Resources.Load<GameObject>("AntTwo")).GetComponent<AntTwo>();
		BirthTo(bug);
	}

	public override int StrengthLevel => 4;
}
