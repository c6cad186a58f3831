/*
 * Base profile holding a display name and a catalog id, which is -1 when none is given. ToString
 * returns the name unless a subclass builds its own key. NodeLinkProfile marks link bars with a
 * fixed name and id 10000, and Bar.IsNodeLink tests for that type.
 */
using System.Windows.Forms;

using Tekla.Structures.Analysis;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;

namespace MisaLin
{
    //// Classi profilo
    public class Profile
    {
        //// Variabili
        private int id_;
        protected string name_;

        //// Costruttori
        protected Profile(string name, int id_archive = -1)
        {
            name_ = name;
            id_ = id_archive;
        }

        //// Getter Setter
        public string name
        {
            get { return name_; }
            set { name_ = value; }
        }

        //// Utility
        public override string ToString()
        {
            return name_;
        }

        public int id
        {
            get { return id_; }
        }
    }

    public class NodeLinkProfile : Profile
    {
        public NodeLinkProfile()
            : base("NodeLink", 10000)
        {

        }

    }

}
