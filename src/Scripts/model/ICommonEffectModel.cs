public interface ICommonEffectModel
{
	string getAttackEffect();
	string getHitEffect();
	string getDieEffect();
	string getPickUpEffect();
	string getPlacingEffect();
	string getAppearEffect();
	string getDestroyEffect();
	string getTravelingEffect();
}
