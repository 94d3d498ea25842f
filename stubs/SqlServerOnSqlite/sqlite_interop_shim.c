/*
 * Stand-in for SQL Server reached through EF6: the product's database is replaced by EF6 on SQLite.
 * System.Data.SQLite.dll (netstandard2.0) calls its native SQLite.Interop.dll, which is not shipped
 * for every machine. System.Data.SQLite.dll.config (Mono dllmap) sends its standard entries to the
 * system libsqlite3.so.0 and the non-standard ones to this shim, built by SqlServerOnSqlite.csproj:
 *     gcc -shared -fPIC -O2 sqlite_interop_shim.c -lsqlite3 -o libsqlite_interop_shim.so
 * Signatures follow the DllImport declarations of System.Data.SQLite 1.0.115.5.
 */
#include <sqlite3.h>
#include <string.h>
#include <stdint.h>
#include <ctype.h>

#define EXPORT __attribute__((visibility("default")))

EXPORT const char *interop_libversion(void) { return "1.0.115.5"; }
EXPORT const char *interop_sourceid(void) { return "SqlServerOnSqlite shim over the system libsqlite3"; }
EXPORT int interop_compileoption_used(const char *name) { (void)name; return 0; }
EXPORT const char *interop_compileoption_get(int n) { (void)n; return 0; }

/* SQL functions the EF6 SQLite SQL generator emits and SQLite lacks (registered when extFuncs != 0).
   CHARINDEX(search, target [, start]): 1-based character position of search in target, 0 when absent,
   NULL when an argument is NULL. Compares ASCII letters case-insensitively, as SQLite's LIKE does
   (SQL Server's default collation is case-insensitive). string.Contains/StartsWith/IndexOf use it. */
static void charindex(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
    for (int i = 0; i < argc; i++)
        if (sqlite3_value_type(argv[i]) == SQLITE_NULL) { sqlite3_result_null(ctx); return; }
    const unsigned char *needle = sqlite3_value_text(argv[0]);
    int nn = sqlite3_value_bytes(argv[0]);
    const unsigned char *hay = sqlite3_value_text(argv[1]);
    int nh = sqlite3_value_bytes(argv[1]);
    int start = argc > 2 ? sqlite3_value_int(argv[2]) : 1;
    if (!needle || !hay) { sqlite3_result_null(ctx); return; }
    int pos = 1; /* character position of byte i */
    for (int i = 0; i + nn <= nh; i++) {
        if ((hay[i] & 0xC0) == 0x80) continue;
        if (pos >= start) {
            int j = 0;
            while (j < nn && tolower(hay[i + j]) == tolower(needle[j])) j++;
            if (j == nn) { sqlite3_result_int(ctx, pos); return; }
        }
        pos++;
    }
    sqlite3_result_int(ctx, 0);
}

/* REVERSE(text): the characters in reverse order (string.EndsWith is emitted with it). */
static void reverse(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
    (void)argc;
    if (sqlite3_value_type(argv[0]) == SQLITE_NULL) { sqlite3_result_null(ctx); return; }
    const unsigned char *s = sqlite3_value_text(argv[0]);
    int n = sqlite3_value_bytes(argv[0]);
    char *r = sqlite3_malloc(n + 1);
    if (!r) { sqlite3_result_error_nomem(ctx); return; }
    for (int i = 0; i < n; ) {
        int len = 1;
        while (i + len < n && (s[i + len] & 0xC0) == 0x80) len++;
        memcpy(r + n - i - len, s + i, (size_t)len);
        i += len;
    }
    sqlite3_result_text(ctx, r, n, sqlite3_free);
}

EXPORT int sqlite3_open_interop(const char *filename, const char *vfs, int flags, int extFuncs, sqlite3 **ppdb)
{
    int rc = sqlite3_open_v2(filename, ppdb, flags, vfs);
    if (rc == SQLITE_OK && extFuncs) {
        sqlite3_create_function(*ppdb, "CHARINDEX", 2, SQLITE_UTF8 | SQLITE_DETERMINISTIC, 0, charindex, 0, 0);
        sqlite3_create_function(*ppdb, "CHARINDEX", 3, SQLITE_UTF8 | SQLITE_DETERMINISTIC, 0, charindex, 0, 0);
        sqlite3_create_function(*ppdb, "REVERSE", 1, SQLITE_UTF8 | SQLITE_DETERMINISTIC, 0, reverse, 0, 0);
    }
    return rc;
}

EXPORT int sqlite3_close_interop(sqlite3 *db) { return sqlite3_close_v2(db); }
EXPORT int sqlite3_finalize_interop(sqlite3_stmt *stmt) { return sqlite3_finalize(stmt); }
EXPORT int sqlite3_reset_interop(sqlite3_stmt *stmt) { return sqlite3_reset(stmt); }
EXPORT int sqlite3_changes_interop(sqlite3 *db) { return sqlite3_changes(db); }
EXPORT int sqlite3_malloc_size_interop(void *p) { return (int)sqlite3_msize(p); }

/* Prepares the first statement of sql; the rest (tail pointer, byte length) is returned for the next. */
EXPORT int sqlite3_prepare_interop(sqlite3 *db, const char *sql, int nbytes, sqlite3_stmt **stmt,
                                   const char **tail, int *ntail)
{
    *tail = 0;
    int rc = sqlite3_prepare_v2(db, sql, nbytes, stmt, tail);
    if (*tail == 0) *ntail = 0;
    else if (nbytes < 0) *ntail = (int)strlen(*tail);
    else *ntail = (int)strnlen(*tail, (size_t)(nbytes - (*tail - sql)));
    return rc;
}

/* Text getters: pointer plus its length in bytes. */
#define TEXT_BY_COLUMN(name) \
    EXPORT const char *name##_interop(sqlite3_stmt *stmt, int i, int *len) \
    { const char *p = (const char *)name(stmt, i); *len = p ? (int)strlen(p) : 0; return p; }
TEXT_BY_COLUMN(sqlite3_bind_parameter_name)
TEXT_BY_COLUMN(sqlite3_column_name)
TEXT_BY_COLUMN(sqlite3_column_decltype)
TEXT_BY_COLUMN(sqlite3_column_database_name)
TEXT_BY_COLUMN(sqlite3_column_table_name)
TEXT_BY_COLUMN(sqlite3_column_origin_name)

EXPORT const unsigned char *sqlite3_column_text_interop(sqlite3_stmt *stmt, int i, int *len)
{
    const unsigned char *p = sqlite3_column_text(stmt, i);
    *len = p ? sqlite3_column_bytes(stmt, i) : 0;
    return p;
}

EXPORT const unsigned char *sqlite3_value_text_interop(sqlite3_value *v, int *len)
{
    const unsigned char *p = sqlite3_value_text(v);
    *len = p ? sqlite3_value_bytes(v) : 0;
    return p;
}

EXPORT const char *sqlite3_errmsg_interop(sqlite3 *db, int *len)
{
    const char *p = sqlite3_errmsg(db);
    *len = p ? (int)strlen(p) : 0;
    return p;
}

EXPORT int sqlite3_table_column_metadata_interop(sqlite3 *db, const char *dbName, const char *table, const char *column,
    const char **dataType, const char **collSeq, int *notNull, int *primaryKey, int *autoInc, int *dtLen, int *csLen)
{
    int rc = sqlite3_table_column_metadata(db, dbName, table, column, dataType, collSeq, notNull, primaryKey, autoInc);
    *dtLen = *dataType ? (int)strlen(*dataType) : 0;
    *csLen = *collSeq ? (int)strlen(*collSeq) : 0;
    return rc;
}

EXPORT int sqlite3_create_function_interop(sqlite3 *db, const char *name, int nArg, int eTextRep, void *user,
    void (*func)(sqlite3_context *, int, sqlite3_value **), void (*step)(sqlite3_context *, int, sqlite3_value **),
    void (*final)(sqlite3_context *), int needCollSeq)
{
    (void)needCollSeq; /* needs SQLite internals; user collation sequences are not supported */
    return sqlite3_create_function(db, name, nArg, eTextRep, user, func, step, final);
}

/* sqlite3_config_none/_int/_log share one entry: dispatch on the option to call the variadic
   sqlite3_config with the right argument types. */
EXPORT int sqlite3_config_interop(int op, intptr_t a, intptr_t b)
{
    switch (op) {
    case SQLITE_CONFIG_SINGLETHREAD: case SQLITE_CONFIG_MULTITHREAD: case SQLITE_CONFIG_SERIALIZED:
        return sqlite3_config(op);
    case SQLITE_CONFIG_LOG:
        return sqlite3_config(op, (void (*)(void *, int, const char *))a, (void *)b);
    default:
        return sqlite3_config(op, (int)a);
    }
}

/* sqlite3_db_config_charptr/_int_refint/_intptr_two_ints share one entry, likewise. */
EXPORT int sqlite3_db_config_interop(sqlite3 *db, int op, intptr_t a, intptr_t b, intptr_t c)
{
    switch (op) {
    case SQLITE_DBCONFIG_MAINDBNAME:
        return sqlite3_db_config(db, op, (const char *)a);
    case SQLITE_DBCONFIG_LOOKASIDE:
        return sqlite3_db_config(db, op, (void *)a, (int)b, (int)c);
    default:
        return sqlite3_db_config(db, op, (int)a, (int *)b);
    }
}
