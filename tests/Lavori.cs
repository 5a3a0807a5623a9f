using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One short test a job of the program (../shared/PLAN.md, "Jobs").</summary>
public class Lavori
{
    [Fact]
    public void Avvio_AttendeUtenteChiedeLicenzaPoiCarosello()
    {
        Banco b = new Banco(0.5f);
        Assert.Contains("Attendere... " + glo.mac, b.Schermo);
        b.Attendi(3);
        Assert.NotEqual(string.Empty, glo.mac);
        Assert.Contains("licence server: " + glo.mac + " refused (senza_licenza)", b.Log.ToString());
        Assert.Contains("\nDEMO 15\n", b.Schermo);
        Assert.Contains("\nFilm\n", b.Schermo);
        Assert.Equal(new[] { "Film", "TV", "Musica", "Esplora", "Info" }, b.Voci);
    }
}
