/*
 * Holds a link between two nodes: its own id, a father id, the two node ids and one FatherObjType
 * for each end. Only the node ids can change after construction; the id, father id and end types
 * are fixed by the constructor.
 */
namespace MisaLin
{
    class NodeLink
    {
        public enum FatherObjType
        {
            BEAM,
            SLAB,
            OTHER,
            NONE
        }
        //campi
        int id_;
        int father_id_;
        int node1_id_;
        int node2_id_;
        FatherObjType obj1_type_;
        FatherObjType obj2_type_;
        public NodeLink(int id, int father_id, int node1_id, int node2_id, FatherObjType obj1_type, FatherObjType obj2_type)
        {
            id_ = id;
            father_id_ = father_id;
            node1_id_ = node1_id;
            node2_id_ = node2_id;
            obj1_type_ = obj1_type;
            obj2_type_ = obj2_type;
        }
        public int id { get { return id_; } }
        public int father_id { get { return father_id_; } }
        /// <summary>
        /// The node ids are settable, so the link can be pointed at other nodes while its id and
        /// father stay the same.
        /// </summary>
        public int node1_id { get { return node1_id_; } set { node1_id_ = value; } }
        public int node2_id { get { return node2_id_; } set { node2_id_ = value; } }
        public FatherObjType obj1_type { get { return obj1_type_; } }
        public FatherObjType obj2_type { get { return obj2_type_; } }

    }
}
