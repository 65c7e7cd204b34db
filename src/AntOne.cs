/*
 * Weakest ant, which dies without spawning anything. Its static animateLegsAt threshold of 50 also
 * gates leg animation in several other ant types.
 */
using UnityEngine;

public class AntOne : Ant
{
    [SerializeField]
    private SkinnedMeshRenderer mesh;
    float progress;

    /// <summary>
    /// Wave 50 pays 0.6, and from wave 100 on the floor of 0.1 applies.
    /// </summary>
    public override decimal MoneyValue => (decimal) Mathf.Max(0.1f, 1.1f - map.waveNum / 100f);
    public static int animateLegsAt = 50;

    public override void OnFrameUpdate()
    {
        if (map.Ants.Count < animateLegsAt)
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
    /// The value is truncated, so a multiplier of 2.7 gives 2 lives, and a multiplier below 1 still
    /// gives 1.
    /// </summary>
    public override int StartingLives => (int)Mathf.Max(1, map.AntLifeMult);

    public override int StrengthLevel => 1;
}
