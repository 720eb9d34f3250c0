/* Stand-in for a serial modem (a device) for the tests of OpenApi.IO.Modem. It opens a
 * pseudo-terminal, prints the path of its terminal end and answers the AT commands there:
 * ERROR to a line that is no AT command, OK to the others, the "> " prompt to AT+CMGS and
 * "+CMGS: n" once the message text ends with Ctrl+Z (00 1A after AT+ZMSGL=6,4, for UCS-2 text),
 * and "ZIND: RUIM" once AT+ZPWROFF has restarted it. All it receives is appended to DIR/received;
 * each line "PHONE TEXT" written to the FIFO DIR/incoming comes in as a +CMT: message.
 * Mono's SerialPort opens the pseudo-terminal only with modemlines.so preloaded.
 * Usage: modem DIR */
#define _XOPEN_SOURCE 600
#define _DEFAULT_SOURCE
#include <fcntl.h>
#include <poll.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <termios.h>
#include <time.h>
#include <unistd.h>

static int master;
static char line[4096];
static size_t length;
static int sms, ucs2, messages;

static void reply(const char *text) { write(master, text, strlen(text)); }

static void command(void)
{
    line[length] = 0;
    if (strncasecmp(line, "AT", 2) != 0) { if (length > 0) reply("\r\nERROR\r\n"); }
    else if (strncasecmp(line, "AT+CMGS=", 8) == 0) { sms = 1; reply("\r\n> "); }
    else if (strcasecmp(line, "AT+ZPWROFF") == 0) reply("\r\nOK\r\n\r\nZIND: RUIM\r\n");
    else
    {
        if (strcasecmp(line, "AT+ZMSGL=6,4") == 0) ucs2 = 1;
        reply("\r\nOK\r\n");
    }
    length = 0;
}

static void receive(char c)
{
    if (!sms && c == '\r') { command(); return; }
    if (!sms && c == '\n') return;
    if (length < sizeof line - 1) line[length++] = c;
    /* UCS-2 text ends with the character 001A, text of single bytes with 1A. */
    if (sms && c == 0x1a && (!ucs2 || (length % 2 == 0 && line[length - 2] == 0)))
    {
        char text[64];
        sprintf(text, "\r\n+CMGS: %d\r\n\r\nOK\r\n", ++messages);
        reply(text);
        sms = ucs2 = 0;
        length = 0;
    }
}

static void incoming(char *message)
{
    char text[4200], date[32];
    char *body = strchr(message, ' ');
    time_t now = time(NULL);
    if (body == NULL) return;
    *body++ = 0;
    strftime(date, sizeof date, "%y/%m/%d,%H:%M:%S+00", localtime(&now));
    snprintf(text, sizeof text, "\r\n+CMT: \"%s\",,\"%s\"\r\n%s\r\n", message, date, body);
    reply(text);
}

int main(int argc, char **argv)
{
    char path[4096], buffer[1024], message[4096];
    size_t messageLength = 0;
    struct termios raw;
    if (argc < 2) { fprintf(stderr, "usage: modem DIR\n"); return 2; }
    master = posix_openpt(O_RDWR | O_NOCTTY);
    if (master < 0 || grantpt(master) < 0 || unlockpt(master) < 0) { perror("modem"); return 1; }
    /* Keeps the terminal end open, so that the port can be closed and opened again. */
    int terminal = open(ptsname(master), O_RDWR | O_NOCTTY);
    tcgetattr(terminal, &raw);
    cfmakeraw(&raw);
    tcsetattr(terminal, TCSANOW, &raw);
    snprintf(path, sizeof path, "%s/received", argv[1]);
    int received = open(path, O_WRONLY | O_CREAT | O_APPEND, 0644);
    snprintf(path, sizeof path, "%s/incoming", argv[1]);
    mkfifo(path, 0644);
    int fifo = open(path, O_RDWR | O_NONBLOCK);
    if (terminal < 0 || received < 0 || fifo < 0) { perror("modem"); return 1; }
    printf("%s\n", ptsname(master));
    fflush(stdout);

    struct pollfd fds[2] = { { master, POLLIN, 0 }, { fifo, POLLIN, 0 } };
    for (;;)
    {
        if (poll(fds, 2, -1) < 0) continue;
        if (fds[0].revents & POLLIN)
        {
            ssize_t count = read(master, buffer, sizeof buffer);
            if (count > 0) write(received, buffer, count);
            for (ssize_t i = 0; i < count; i++) receive(buffer[i]);
        }
        if (fds[1].revents & POLLIN)
        {
            char c;
            while (read(fifo, &c, 1) == 1)
            {
                if (c != '\n') { if (messageLength < sizeof message - 1) message[messageLength++] = c; continue; }
                message[messageLength] = 0;
                messageLength = 0;
                incoming(message);
            }
        }
    }
}
