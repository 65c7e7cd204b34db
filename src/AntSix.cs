/*
 * Ant with a fixed reward of 7 that sets off a red splash explosion where it dies and spawns no
 * children.
 */
using UnityEngine;

public class AntSix : Ant
{
    [SerializeField]
    private SkinnedMeshRenderer mesh;

    public override decimal MoneyValue => 7;

    float progress;

    public override void OnFrameUpdate()
    {
        if (map.Ants.Count < AntOne.animateLegsAt)
        {
            progress += Time.deltaTime*Speed * 1000;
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
    /// Wave 18 with a multiplier of 1 gives 6 + 2 = 8 lives.
    /// </summary>
    public override int StartingLives => (int)((6 + map.waveNum / 9) * map.AntLifeMult);

    public override int StrengthLevel => 3;

	public override void OnDeath()
	{
		// base.OnDeath runs first, and the explosion is then placed at this ant's position. Its
		// third argument grows by one every ten waves, so wave 20 gives 3.
		base.OnDeath();
        // create explosion
        SplashExplosion.Create(transform.position, map, map.waveNum / 10 + 1, 0.1f).setColor(Color.red);
	}
}
