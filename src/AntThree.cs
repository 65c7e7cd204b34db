/*
 * Large ant that always animates its legs and on death scatters several AntFive from its position,
 * fewer as the waves rise.
 */
using UnityEngine;

public class AntThree : Ant
{
    [SerializeField]
    private SkinnedMeshRenderer mesh;
    float progress;

    /// <summary>
    /// Reward drops by 0.1 per wave, down to a floor of 5.
    /// </summary>
    public override decimal MoneyValue => (decimal) Mathf.Max(5, 40 - map.waveNum * 0.1f);

    public override void OnFrameUpdate()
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

    /// <summary>
    /// Wave 5 with a multiplier of 1 gives 260 lives.
    /// </summary>
    public override int StartingLives => (int) ((map.waveNum * 2 + 250) * map.AntLifeMult);

    public override void OnDeath()
	{
        base.OnDeath();

        // Spawns 10 - wave/7 children with a floor of 4, so wave 14 gives 8 and wave 42 and later
        // give 4.
        for (int i = 0; i < Mathf.Max(4,10 - map.waveNum / 7); i++)
        {
            // spawn extra Fives
            AntFive bug = Instantiate(Resources.Load<GameObject>("AntFive")).GetComponent<AntFive>();
			BirthTo(bug);
        }
	}

	public override int StrengthLevel => 5;
}
