/// <summary>
/// Pairs the request path in URL with result, which starts empty so readers see no presents before
/// a reply fills it.
/// </summary>
public class PresentListModel : BaseModel
{
	public static string URL = "ajax/present/list";
	
	public class Param
	{
		public int pageNumMax = 0;
		public System.Collections.Generic.List<PresentModel.Param> userPresents = new System.Collections.Generic.List<PresentModel.Param>();
		/// <summary>
		/// Returns the userPresents list itself, not a copy, so changes through either name show in
		/// both.
		/// </summary>
		public System.Collections.Generic.List<PresentModel.Param> presents
		{
			get
			{
				return userPresents;
			}
		}
	}

	public Param result = new Param();
}
