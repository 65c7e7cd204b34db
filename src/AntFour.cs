/*
 * Strongest ant: it always animates its legs, starts with more than 2200 lives, and on death
 * releases six AntThree at its position through BirthTo.
 */
using UnityEngine;

public class AntFour : Ant
{
    [SerializeField]
    private SkinnedMeshRenderer mesh;
    float progress;
    /// <summary>
    /// Reward falls by 0.2 per wave but never goes below 8.
    /// </summary>
    public override decimal MoneyValue => (decimal)Mathf.Max(8, 120 - map.waveNum * 0.2f);

    public override void OnFrameUpdate()
    {
        progress += Time.deltaTime * Speed * 1000;
        if (progress > 400)
        {
            progress -= 400;
        }
        // Shape 0 plays over progress 0..200 and shape 1 over 200..400.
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
    /// Wave 10 with a multiplier of 1 gives 2235 lives.
    /// </summary>
    public override int StartingLives => (int)((map.waveNum * 3.5f + 2200) * map.AntLifeMult);

	public override void OnDeath()
	{
		base.OnDeath();

        for(int i=0;i<6;i++)
        {
            AntThree bug = Instantiate(Resources.Load<GameObject>("AntThree")).GetComponent<AntThree>();
			BirthTo(bug);
        }
	}

	public override int StrengthLevel => 6;
}
