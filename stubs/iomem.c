/*
 * Stand-in for the printer vendor's native iomem.dll (not this project's code; see the README).
 * It plays a card printer with a feeder and a built-in encoder, keeping its state in a folder:
 * $EVOLIS_STUB, else ./evolis-stub. Cards are files: feeder/ holds the cards waiting (taken in
 * name order), encoder/ the card under the encoder, hopper/ the ejected ones. Printing goes to
 * CUPS, not here: a printed card stays under the encoder until the next Sic or Se moves it out.
 * Only the entry points that EVOLIS.IOMEM calls; Mono maps their decorated names (EVOLIS.dll.config).
 */
#include <dirent.h>
#include <limits.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define FIRMWARE_VERSION "Printer stand-in 1.0"

typedef struct {
    char answer[512];
} pebble;

static int timeout_ms = 10000;

static const char *state_folder(void) {
    const char *folder = getenv("EVOLIS_STUB");
    return (folder != NULL && *folder != '\0') ? folder : "evolis-stub";
}

/* Puts into name the first card file of the given subfolder, in name order; 0 when there is none. */
static int first_card(const char *sub, char *name, size_t size) {
    char path[PATH_MAX];
    snprintf(path, sizeof path, "%s/%s", state_folder(), sub);
    DIR *dir = opendir(path);
    if (dir == NULL) return 0;
    int found = 0;
    struct dirent *entry;
    while ((entry = readdir(dir)) != NULL) {
        if (entry->d_name[0] == '.') continue;
        if (!found || strcmp(entry->d_name, name) < 0) {
            snprintf(name, size, "%s", entry->d_name);
            found = 1;
        }
    }
    closedir(dir);
    return found;
}

/* Moves the first card of from/ into to/; 0 when from/ holds no card. */
static int move_card(const char *from, const char *to) {
    char name[NAME_MAX + 1], source[PATH_MAX], target[PATH_MAX];
    if (!first_card(from, name, sizeof name)) return 0;
    snprintf(target, sizeof target, "%s/%s", state_folder(), to);
    mkdir(target, 0755);
    snprintf(source, sizeof source, "%s/%s/%s", state_folder(), from, name);
    snprintf(target, sizeof target, "%s/%s/%s", state_folder(), to, name);
    return rename(source, target) == 0;
}

void *OpenPebble(const char *printer_name) {
    struct stat st;
    (void)printer_name;
    if (stat(state_folder(), &st) != 0 || !S_ISDIR(st.st_mode)) return NULL;
    return calloc(1, sizeof(pebble));
}

int ClosePebble(void *handle) {
    free(handle);
    return 1;
}

int SetTimeout(int timeout) {
    timeout_ms = timeout;
    return 1;
}

/* The command comes framed as ESC + command + CR; its answer is kept for the next ReadPebble. */
int WritePebble(void *handle, const char *command, int length) {
    pebble *p = handle;
    char cmd[512], name[NAME_MAX + 1];
    if (p == NULL || length < 2 || command[0] != 27 || command[length - 1] != '\r') return 0;
    snprintf(cmd, sizeof cmd, "%.*s", length - 2, command + 1);
    const char *answer;
    if (strcmp(cmd, "Rlr;f") == 0)
        answer = first_card("feeder", name, sizeof name) ? "CARD" : "NO CARD";
    else if (strcmp(cmd, "Sic") == 0) {
        /* A card still under the encoder has been printed: it goes out before the next one comes in. */
        move_card("encoder", "hopper");
        answer = move_card("feeder", "encoder") ? "OK" : "ERROR NO CARD IN FEEDER";
    }
    else if (strcmp(cmd, "Se") == 0)
        answer = move_card("encoder", "hopper") ? "OK" : "ERROR NO CARD UNDER ENCODER";
    else if (strcmp(cmd, "Rfv") == 0)
        answer = FIRMWARE_VERSION;
    else
        answer = "ERROR UNKNOWN COMMAND";
    snprintf(p->answer, sizeof p->answer, "%s", answer);
    return 1;
}

int ReadPebble(void *handle, char *answer, int size, unsigned int *answer_size) {
    pebble *p = handle;
    if (p == NULL || size <= 0) return 0;
    snprintf(answer, size, "%s", p->answer);
    *answer_size = (unsigned int)strlen(answer);
    return 1;
}
