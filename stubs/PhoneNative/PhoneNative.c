/* Stand-in for the phone's native controller layer: the six functions ObtaNoController imports from
   "__Internal". Each hands over to the handler that the host (PhoneNative.cs) installs. */
static void (*setup)(void), (*enable)(void), (*disable)(void);
static int (*connectionStatus)(void);
static void (*sendString)(const char *);
static char *(*getStringMessage)(void);

void PhoneNativeInstall(void (*a)(void), void (*b)(void), void (*c)(void), int (*d)(void), void (*e)(const char *), char *(*f)(void))
{
	setup = a; enable = b; disable = c; connectionStatus = d; sendString = e; getStringMessage = f;
}

void BMSetupObtaNo(void) { setup(); }
void EnableObtaNo(void) { enable(); }
void DisableObtaNo(void) { disable(); }
int BMConnectionStatus(void) { return connectionStatus(); }
void BMSendString(const char *str) { sendString(str); }
/* The caller frees the string (the runtime's marshaller does, with free). */
char *BMGetStringMessage(void) { return getStringMessage(); }
