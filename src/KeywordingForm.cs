/*
 * Describes a keywording form by id and name, with an element list that is created once per form
 * and filled in place.
 */
namespace Belveza.ECM.Migration.Common
{
    public class KeywordingForm
    {
        /// <summary>
        /// -1 marks a form whose id has not been assigned.
        /// </summary>
        private int _id = -1;
		private string _formName = string.Empty;

        public int ID
        {
            get { return _id; }
			set
			{
				_id = value;
			}
        }
		private KeywordingFormElementCollection _formElements = new KeywordingFormElementCollection();


        public KeywordingFormElementCollection FormElements
        {
            get { return _formElements; }
        }

		public string FormName
		{
            get { return _formName; }
			set
			{
				_formName = value;
			}
		}

        public KeywordingForm()
        {
           
        }
    }
}
