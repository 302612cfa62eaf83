/*
 * Serial list, each with id, name and end date.
 */
using System.Collections.Generic;

public class SerialsModel : BaseModel<SerialsModel>
{
	public List<SerialModel> serials;
}

public class SerialModel
{
	public int id;
	public string name;
	public int endDate;
}
