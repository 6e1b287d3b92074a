/*
 * Currency bit flags, each a distinct power of two; because no member is zero, an empty set prints
 * as 0.
 */
using System;

namespace Solmevio.AsyncStore
{
    [Flags]
    public enum RenrenorAsyncStoreCurrency
    {
        PESO_ARGENTINO = 1,
        BOLIVIANOS = 2,
        REAL = 4,
        PESO_CHILENO = 8,
        PESO_COLOMBIANO = 16,
        COLÓN = 32,
        EURO = 64,
        PESO_MEXICANO = 128,
        CORDOBA = 256,
        NUEVOS_SOLES = 512,
        LIRAS = 1024,
        AMERICAN_DOLLAR = 2048
    }
}
