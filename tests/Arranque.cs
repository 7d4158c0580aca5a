using UnityEngine;

namespace Tests
{
    /// <summary>
    /// Harmony patches are process-wide, so both plug-ins start once per run, as Unity starts them.
    /// </summary>
    internal static class Arranque
    {
        static Arranque()
        {
            new GameObject().AddComponent<BalanceWesley.Plugin>();
            new GameObject().AddComponent<ListaEspectadores.Plugin>();
        }

        internal static void Asegurar()
        {
        }
    }
}
