/// <summary>
/// Shows an HP bar by only enabling its images, with no alpha reset and no fade sequence.
/// </summary>
public class UnitHeroHpBarBehaviour:HPBarBehaviour{

	public void show(HPBar hpbar){
		for(int i=0;i<hpbar.images.Length;i++)
			hpbar.images[i].enabled=true;
	}
}
