// Stand-in for the editing engine's TipMessage: a message for the editor's info field, of some kind, with its content (no listener reads it).

namespace SelleVan.Editing
{
    public class TipMessage
    {
        public TipMessage(InfoFieldType type)
        {
        }

        public TipMessage(InfoFieldType type, object content)
        {
        }

        /// <summary>
        /// A message that goes away after lifeTime seconds (0: stays).
        /// </summary>
        public TipMessage(InfoFieldType type, object content, int lifeTime)
        {
        }
    }
}
