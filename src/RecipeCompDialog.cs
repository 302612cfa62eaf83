/// <summary>
/// レシピ完成ダイアログ。ボタンと表示は Menu_ActionDialog と同じ
/// </summary>
public class RecipeCompDialog : Menu_ActionDialog
{
}
