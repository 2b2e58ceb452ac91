using UnityEngine;
using Xunit;

// The stand-in's scene is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PruebasDeFavores
{
    [Fact]
    public void GodEncounterSoloSubeLosFavoresDeDemeterAteneaYPoseidon()
    {
        GodsFavors gods = new GameObject("Licarion").AddComponent<GodsFavors>();

        gods.GodEncounter("Demeter");
        gods.GodEncounter("Atenea");
        gods.GodEncounter("Poseidon");
        gods.GodEncounter("Hefesto");

        Assert.Equal((1, 1, 1, 0), (gods.favorDemeter, gods.favorAtenea, gods.favorPoseidon, gods.favorHefesto));
    }
}
