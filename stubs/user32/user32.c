/*
 * Stand-in for the Windows user32 functions the tab control calls (plain: this system has no
 * native child windows). Mono loads it as libuser32.so from the program's folder.
 */
#include <stdint.h>

typedef intptr_t HWND;

int IsWindowVisible(HWND hWnd) { return 0; }
int GetWindowRect(HWND hWnd, void *rect) { return 0; }
int GetClientRect(HWND hWnd, void *rect) { return 0; }
HWND GetWindow(HWND hWnd, int cmd) { return 0; }
int GetClassNameW(HWND hWnd, void *name, int max) { return 0; }
int GetClassName(HWND hWnd, void *name, int max) { return 0; }
int ShowWindow(HWND hWnd, int cmd) { return 0; }
int InvalidateRect(HWND hWnd, void *rect, int erase) { return 0; }
HWND GetWindowDC(HWND hWnd) { return 0; }
int ReleaseDC(HWND hWnd, HWND dc) { return 0; }
int ValidateRect(HWND hWnd, void *rect) { return 0; }
HWND SetParent(HWND child, HWND parent) { return 0; }
