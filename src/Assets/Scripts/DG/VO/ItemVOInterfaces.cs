namespace DG.VO
{
	public interface IItemVO
	{
		int id { get; set; }
	}

	public interface INameableItemVO
	{
		string Name { get; }
	}

	public interface IShortNameableItemVO
	{
		string ShortName { get; }
	}

	public interface IDescribabletemVO : IItemVO, INameableItemVO
	{
		string Description { get; }
	}

	public interface IShortDescribabletemVO : IDescribabletemVO
	{
		string ShortDescription { get; }
	}

	public interface IStoryableItemVO : IDescribabletemVO
	{
		string CombatInfo { get; }
		string Story { get; }
	}
}
