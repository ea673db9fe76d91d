/*
 * Holds the static AlignSelection method, which takes a beam, beam and element lists, five floats
 * and a VolumeMesher.
 */
using System.Collections.Generic;

sealed class PlaneAlignmentHelper
{
    public static void AlignSelection(Beam mesh, List<Beam> ListaAuxiliarAdicionarNovoObjeto, List<BeamElement> novasMeshs, float rotaBlocoMasterAxis, float rotBlocoMasterAngle, float Biaxial, float rotBlocoAxis, float rotBlocoAngle, VolumeMesher gridDrawer)
    {
    }
}
