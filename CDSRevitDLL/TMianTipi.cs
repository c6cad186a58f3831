namespace CDSRevitDLL
{
    /// <summary>
    /// One row of the level table; quota is in metres.
    /// </summary>
    public struct TMianLivelli
    {
        public string nome;
        public int id_livello;
        public double quota;
        public int tipolivello;
    }

    /// <summary>
    /// A perimeter segment from P0 to P1, still to be chained while attivo.
    /// </summary>
    public struct TMianSegmento
    {
        public bool attivo;
        public Autodesk.Revit.DB.XYZ P0;
        public Autodesk.Revit.DB.XYZ P1;
    }
}
