/// <summary>
/// Told which list element now shows the item at a given position.
/// </summary>
public interface IListViewListener
{
	
	void OnItemInPositionVisible(int position, ListViewElement viewElement);
}
